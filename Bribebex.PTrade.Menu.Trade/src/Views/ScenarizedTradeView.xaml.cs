/*
 * Code-behind for the scenarized trade menu that keeps its view model in a field, so menu
 * activation can call MenuCheck on it.
 */
using System.Windows;

using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Menu.Trade.ViewModels;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Menu.Trade.Views
{
    /// <summary>
    /// ScenarizedTradeView.xaml 的互动逻辑
    /// </summary>
    public partial class ScenarizedTradeView : HsMenuBase
    {
        ScenarizedTradeViewModel vm;

        public ScenarizedTradeView()
        {
            InitializeComponent();
            vm = new ScenarizedTradeViewModel();
            DataContext = vm;
        }

        private void HsMenuBase_MenuActived(object sender, RoutedEventArgs e)
        {
            // The null check skips the call if activation arrives before the constructor assigns
            // vm.
            vm?.MenuCheck();
        }
    }
}
