/*
 * WPF code-behind that only loads its markup and keeps no fields.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// QuotaDistributionPositionQryView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeQuotaDistributionPositionQryView
    {
        public DayTradeQuotaDistributionPositionQryView()
        {
            // Loads the XAML, creating the elements declared there before the view appears.
            InitializeComponent();
        }
    }
}
