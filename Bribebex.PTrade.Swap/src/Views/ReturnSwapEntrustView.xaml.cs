/*
 * Code-behind for the return swap entrust view, which only builds its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// ReturnSwapEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class ReturnSwapEntrustView : UserControl
    {
        public ReturnSwapEntrustView()
        {
        
			InitializeComponent();
        }
    }
}
