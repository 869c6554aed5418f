/*
 * Code-behind half of a XAML view; its constructor only loads the markup-defined layout.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 成交查询
    /// </summary>
    public partial class AHQueryDealView
    {
        #region 构造函数
        public AHQueryDealView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
