/*
 * Partial view class; its constructor only calls InitializeComponent, so all layout and content
 * come from XAML.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 合同申请确认框
    /// </summary>
    public partial class MarginCompactApplyConfirmView
    {
        #region 构造函数
        public MarginCompactApplyConfirmView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
