/*
 * Partial view class whose constructor just runs InitializeComponent to load its markup-defined
 * controls.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 委托确认
    /// </summary>
    public partial class EntrustConfirmView
    {
        #region 构造函数
        public EntrustConfirmView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
