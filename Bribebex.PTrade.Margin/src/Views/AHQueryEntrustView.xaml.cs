/*
 * Partial view class whose constructor just calls InitializeComponent to build the XAML-declared
 * interface.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 委托查询
    /// </summary>
    public partial class AHQueryEntrustView
    {
        #region 构造函数
        public AHQueryEntrustView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
