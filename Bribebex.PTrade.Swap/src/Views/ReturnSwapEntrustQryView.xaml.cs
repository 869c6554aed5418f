/*
 * Code-behind for the return swap entrust query view; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// ReturnSwapEntrustQryView.xaml 的交互逻辑
    /// </summary>
    public partial class ReturnSwapEntrustQryView : UserControl
    {
        public ReturnSwapEntrustQryView()
        {
        
			InitializeComponent();
        }
    }
}
