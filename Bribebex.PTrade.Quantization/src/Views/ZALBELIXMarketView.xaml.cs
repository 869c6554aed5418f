/*
 * Code-behind for the market view, which only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Quantization.Views;

/// <summary>
/// ZALBELIXMarketView.xaml 的交互逻辑
/// </summary>
public partial class ZALBELIXMarketView : UserControl
{
    public ZALBELIXMarketView()
    {
        InitializeComponent();
    }
}
