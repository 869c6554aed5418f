/*
 * Code-behind for the real-time query view, which only initializes its XAML-defined content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXRealTimeQueryView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXRealTimeQueryView : UserControl
{
    public ZALBELIXRealTimeQueryView()
    {
        InitializeComponent();
    }
}
