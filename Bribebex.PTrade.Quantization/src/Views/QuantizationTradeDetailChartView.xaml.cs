/*
 * Code-behind for the trade detail chart panel; its constructor only loads the layout declared in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// 量化交易明细图表界面，显示走势图与策略日志
    /// </summary>
    public partial class QuantizationTradeDetailChartView : UserControl
    {
        /// <summary>
        /// 初始化对象
        /// </summary>
        public QuantizationTradeDetailChartView()
        {
            // Creates the chart panel's XAML-declared children.
            this.InitializeComponent();
        }
    }
}
