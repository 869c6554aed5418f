/*
 * Code-behind for a WPF user control; its constructor only runs InitializeComponent to build the
 * elements declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradePositionExView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradePositionExView : UserControl
    {
        public QuantizationTradePositionExView()
        {
            InitializeComponent();
        }
    }
}
