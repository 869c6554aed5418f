/*
 * WPF code-behind that loads its markup and adds no behaviour or stored state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// QuotaDistributionOmissiveEntrustQryView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeQuotaDistributionOmissiveEntrustQryView
    {
        public DayTradeQuotaDistributionOmissiveEntrustQryView()
        {
            // Builds the view's elements from XAML; they must exist before use.
            InitializeComponent();
        }
    }
}
