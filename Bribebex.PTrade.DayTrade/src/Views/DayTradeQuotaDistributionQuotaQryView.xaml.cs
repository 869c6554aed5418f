/*
 * WPF code-behind whose constructor loads the markup and does nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// QuotaDistributionQuotaQryView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeQuotaDistributionQuotaQryView
    {
        public DayTradeQuotaDistributionQuotaQryView()
        {
            // Builds the markup-declared elements; none can be used before this call.
            InitializeComponent();
        }
    }
}
