/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, which loads
 * its paired XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
namespace Bribebex.PTrade.Quantization.Views
{
    /// <summary>
    /// QuantizationTradeEntrustExView.xaml 的交互逻辑
    /// </summary>
    public partial class QuantizationTradeEntrustExView : UserControl
    {
        public QuantizationTradeEntrustExView()
        {
            InitializeComponent();
        }
    }
}
