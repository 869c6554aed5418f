/*
 * Code-behind for the trade factor window, a CWindow subclass that only loads its XAML content.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXTradeFactorView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXTradeFactorView : CWindow
{
    public ZALBELIXTradeFactorView()
    {
        InitializeComponent();
    }
}
