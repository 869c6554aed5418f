/*
 * Code-behind for a UserControl whose content is wholly defined by the paired XAML file.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeEntrustView : UserControl
    {
        public QuantizationTradeEntrustView()
        {
            // Creates and wires the elements declared in the markup.
            InitializeComponent();
        }
    }
}
