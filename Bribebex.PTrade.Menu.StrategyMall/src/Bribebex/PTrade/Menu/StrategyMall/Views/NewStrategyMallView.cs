/*
 * Code-behind for the new strategy mall menu page. Each view builds its own
 * NewStrategyMallViewModel after InitializeComponent, so opening the page starts the login check.
 */
using Bribebex.PTrade.Menu.StrategyMall.ViewModels;
using TORREBEX.WPF.Controls;

namespace Bribebex.PTrade.Menu.StrategyMall.Views {
    /// <summary>
    /// NewStrategyMallView.xaml 的交互逻辑
    /// </summary>
    public partial class NewStrategyMallView : HsMenuBase {
        public NewStrategyMallView() {
            this.InitializeComponent();
            this.DataContext = new NewStrategyMallViewModel();
        }
    }
}
