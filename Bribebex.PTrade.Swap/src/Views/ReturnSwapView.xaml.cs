/*
 * Code-behind for the main return swap view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// ReturnSwapView.xaml 的交互逻辑
    /// </summary>
    public partial class ReturnSwapView : UserControl
    {
        public ReturnSwapView()
        {
        
			InitializeComponent();
        }
    }
}
