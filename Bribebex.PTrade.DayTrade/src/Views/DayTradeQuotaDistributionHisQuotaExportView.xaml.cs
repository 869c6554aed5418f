/*
 * Code-behind for the day-trade quota distribution history export window; it only loads the
 * XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日交易窗体报价分配历史配额导出
    /// </summary>
    public partial class DayTradeQuotaDistributionHisQuotaExportView : CWindow
    {
        public DayTradeQuotaDistributionHisQuotaExportView()
        {
            this.InitializeComponent();
        }
    }
}
