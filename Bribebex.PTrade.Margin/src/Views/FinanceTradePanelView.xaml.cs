/*
 * Code-behind half of a XAML view; construction only creates the controls declared in markup.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 融资交易面板
    /// </summary>
    public partial class FinanceTradePanelView
    {
        #region 构造函数
        public FinanceTradePanelView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
