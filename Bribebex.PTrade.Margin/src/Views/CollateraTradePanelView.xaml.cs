/*
 * Partial view class with no behavior beyond InitializeComponent, which builds its XAML-declared
 * controls.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 担保品交易面板
    /// </summary>
    public partial class CollateraTradePanelView
    {
        #region 构造函数
        public CollateraTradePanelView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
