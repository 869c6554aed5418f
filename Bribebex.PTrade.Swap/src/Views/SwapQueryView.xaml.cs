/*
 * Code-behind for the swap query view, which only builds its XAML layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// SwapQueryView.xaml 的交互逻辑
    /// </summary>
    public partial class SwapQueryView : UserControl
    {
        public SwapQueryView()
        {
        
			InitializeComponent();
        }
    }
}
