/*
 * Code-behind for the new-share shell view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXNewShareShellView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXNewShareShellView : UserControl
{
    public ZALBELIXNewShareShellView()
    {
        InitializeComponent();
    }
}
