/*
 * Code-behind for the return swap position query view, whose constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// ReturnSwapPositionQryView.xaml 的交互逻辑
    /// </summary>
    public partial class ReturnSwapPositionQryView : UserControl
    {
        public ReturnSwapPositionQryView()
        {
        
			InitializeComponent();
        }
    }
}
