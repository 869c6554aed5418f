/*
 * View code-behind whose constructor only loads the layout declared in its paired XAML.
 */
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// MulAccountQueryFundFlowView.xaml 的交互逻辑
    /// </summary>
    public partial class MulAccountQueryFundFlowView
    {
        public MulAccountQueryFundFlowView()
        {
            InitializeComponent();
        }
    }
}
