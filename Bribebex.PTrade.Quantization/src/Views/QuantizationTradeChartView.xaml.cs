/*
 * Code-behind for a UserControl whose layout and behavior come entirely from its XAML; the
 * constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using QUABERIX.Core;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeChartView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeChartView : UserControl
    {
        public QuantizationTradeChartView()
        {
            InitializeComponent();
        }
    }
}
