/*
 * WPF code-behind that only loads its markup and holds no logic or state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// QuotaDistributionTraderEntrustSummaryView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeQuotaDistributionTraderEntrustSummaryView
    {
        public DayTradeQuotaDistributionTraderEntrustSummaryView()
        {
            // Creates the elements declared in XAML; they must exist before anything touches them.
            InitializeComponent();
        }
    }
}
