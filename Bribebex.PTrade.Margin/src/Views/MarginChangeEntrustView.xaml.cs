/*
 * Code-behind with no behavior beyond InitializeComponent, which builds the controls declared in
 * XAML.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 改单
    /// </summary>
    public partial class MarginChangeEntrustView
    {
        #region 构造函数
        public MarginChangeEntrustView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
