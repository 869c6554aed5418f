/*
 * Code-behind for a XAML view whose constructor only loads the markup-defined UI.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 交易
    /// </summary>
    public partial class AHTradeView
    {
        #region 构造函数
        public AHTradeView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
