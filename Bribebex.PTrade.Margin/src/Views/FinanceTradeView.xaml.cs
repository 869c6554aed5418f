/*
 * Partial XAML view class; its constructor only loads the markup-defined user interface.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资交易
    /// </summary>
    public partial class FinanceTradeView
    {
        #region 构造函数
        public FinanceTradeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
