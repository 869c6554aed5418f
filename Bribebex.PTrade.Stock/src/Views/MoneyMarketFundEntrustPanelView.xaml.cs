/*
 * Code-behind that adds nothing beyond loading the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// MoneyMarketFundEntrustPanelView.xaml 的交互逻辑
    /// </summary>
    public partial class MoneyMarketFundEntrustPanelView : UserControl
    {

        public MoneyMarketFundEntrustPanelView()
        {
            // Builds the elements declared in the markup; named fields stay null until this runs.
            InitializeComponent();
        }
    }
}
