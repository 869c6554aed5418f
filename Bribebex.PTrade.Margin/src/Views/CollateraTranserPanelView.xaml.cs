/*
 * Code-behind half of a XAML view; constructing it only loads the layout declared in markup.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 担保品划入划出面板
    /// </summary>
    public partial class CollateraTranserPanelView
    {
        #region 构造函数
        public CollateraTranserPanelView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
