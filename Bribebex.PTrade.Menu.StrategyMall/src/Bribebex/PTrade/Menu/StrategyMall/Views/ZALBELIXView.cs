/*
 * Code-behind that loads the XAML and then attaches a new ZALBELIXViewModel, whose constructor
 * starts the login check and plugin lookup.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Menu.StrategyMall.ViewModels;

namespace Bribebex.PTrade.Menu.StrategyMall.Views {
    /// <summary>
    /// ZALBELIXView.xaml 的交互逻辑
    /// </summary>
    public partial class ZALBELIXView : HsMenuBase {
        public ZALBELIXView() {
            this.InitializeComponent();

            this.DataContext = new ZALBELIXViewModel();
        }
    }
}
