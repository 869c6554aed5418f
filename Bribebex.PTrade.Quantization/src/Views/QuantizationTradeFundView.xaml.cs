/*
 * Code-behind for a UserControl that holds no logic apart from loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeFundView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeFundView : UserControl
    {
        public QuantizationTradeFundView()
        {
            // Builds the visual tree from the paired markup.
            InitializeComponent();
        }
    }
}
