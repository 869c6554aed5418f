/*
 * Code-behind for a UserControl that only builds the content declared in its XAML.
 */
using QUABERIX.Core;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeView : UserControl
    {
        public QuantizationTradeView()
        {
            // Creates the visual elements defined in the paired markup.
            InitializeComponent();
        }
    }
}
