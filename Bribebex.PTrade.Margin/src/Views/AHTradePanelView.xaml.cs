/*
 * Partial XAML view class; the constructor only runs InitializeComponent to create its controls.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 交易面板
    /// </summary>
    public partial class AHTradePanelView
    {
        #region 构造函数
        public AHTradePanelView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
