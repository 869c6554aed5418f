/*
 * Code-behind for a UserControl; everything it shows is declared in its XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradePositionView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradePositionView : UserControl
    {
        public QuantizationTradePositionView()
        {
            // Loads the paired markup so its named elements exist.
            InitializeComponent();
        }
    }
}
