/*
 * WPF code-behind with no logic of its own beyond loading the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// QuotaDistributionCommonTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeQuotaDistributionCommonTradeView
    {
        public DayTradeQuotaDistributionCommonTradeView()
        {
            // Loads the XAML, building every element the markup declares for this view.
            InitializeComponent();
        }
    }
}
