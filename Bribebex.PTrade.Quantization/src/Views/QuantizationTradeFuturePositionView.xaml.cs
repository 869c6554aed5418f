/*
 * Code-behind for a UserControl; its constructor only builds the content declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeFuturePositionView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeFuturePositionView : UserControl
    {
        public QuantizationTradeFuturePositionView()
        {
            // Named elements from the markup become usable only after this call.
            InitializeComponent();
        }
    }
}
