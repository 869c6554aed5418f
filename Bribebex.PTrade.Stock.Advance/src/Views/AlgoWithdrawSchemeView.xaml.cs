/*
 * Code-behind for a view deriving from CWindow, with all content supplied by its XAML markup.
 */
using Bribebex.WPF.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoWithdrawSchemeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoWithdrawSchemeView : CWindow
    {
        public AlgoWithdrawSchemeView()
        {
            InitializeComponent();
        }
    }
}
