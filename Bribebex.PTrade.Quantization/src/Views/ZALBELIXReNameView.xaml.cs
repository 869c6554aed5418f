/*
 * Code-behind for the rename window, a CWindow subclass that only loads its XAML-defined content.
 */
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXReNameView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXReNameView : CWindow
{
    public ZALBELIXReNameView()
    {
        InitializeComponent();
    }
}
