/*
 * Code-behind for the old scenarized trade menu; creating its view model opens four plugins, so
 * constructing this view opens them.
 */
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Menu.Trade.ViewModels;

namespace Bribebex.PTrade.Menu.Trade.Views
{
    /// <summary>
    /// Interaction logic for OldScenarizedTradeView.xaml
    /// </summary>
    public partial class OldScenarizedTradeView : TORREBEX.WPF.Controls.HsMenuBase
    {
        public OldScenarizedTradeView()
        {
            InitializeComponent();
            DataContext = new OldScenarizedTradeViewModel();
        }
    }
}
