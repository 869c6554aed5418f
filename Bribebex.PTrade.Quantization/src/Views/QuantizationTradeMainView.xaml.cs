/*
 * Code-behind for a UserControl with no logic beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeMainView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeMainView : UserControl
    {
        public QuantizationTradeMainView()
        {
            // Instantiates the elements declared in the paired markup.
            InitializeComponent();
        }
    }
}
