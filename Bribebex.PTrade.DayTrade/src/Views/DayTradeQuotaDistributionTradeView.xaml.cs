/*
 * WPF code-behind with no state or handlers beyond loading the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// QuotaDistributionTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeQuotaDistributionTradeView
    {
        public DayTradeQuotaDistributionTradeView()
        {
            // Loads the XAML that supplies this view's content.
            InitializeComponent();
        }
    }    
}
