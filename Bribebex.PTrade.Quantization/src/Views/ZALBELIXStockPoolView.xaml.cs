/*
 * Code-behind for the stock pool view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXStockPoolView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXStockPoolView : UserControl
{
    public ZALBELIXStockPoolView()
    {
        InitializeComponent();
    }
}
