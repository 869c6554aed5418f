/*
 * Code-behind with no logic of its own: construction only builds the UI declared in XAML.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 历史委托查询
    /// </summary>
    public partial class AHQueryHisEntrustView
    {
        #region 构造函数
        public AHQueryHisEntrustView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
