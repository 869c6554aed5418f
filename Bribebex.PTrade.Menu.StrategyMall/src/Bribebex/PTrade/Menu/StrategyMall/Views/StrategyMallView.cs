/*
 * Code-behind that loads the XAML and gives each StrategyMallView its own StrategyMallViewModel,
 * whose constructor runs the login check and plugin lookup.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Menu.StrategyMall.ViewModels;

namespace Bribebex.PTrade.Menu.StrategyMall.Views {
    /// <summary>
    /// StrategyMallView.xaml 的交互逻辑
    /// </summary>
    public partial class StrategyMallView : HsMenuBase{
        public StrategyMallView() {
            this.InitializeComponent();
            this.DataContext = new StrategyMallViewModel();
        }

    }
}
