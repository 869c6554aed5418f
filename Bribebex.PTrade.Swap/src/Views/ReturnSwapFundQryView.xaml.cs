/*
 * Code-behind for the return swap fund query view; the constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Swap.Views
{
    /// <summary>
    /// ReturnSwapFundQryView.xaml 的交互逻辑
    /// </summary>
    public partial class ReturnSwapFundQryView : UserControl
    {
        public ReturnSwapFundQryView()
        {
        
			InitializeComponent();
        }
    }
}
