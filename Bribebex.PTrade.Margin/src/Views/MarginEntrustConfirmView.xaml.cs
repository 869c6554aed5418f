/*
 * Code-behind half of a XAML view; the constructor only loads its markup-declared controls.
 */
namespace Bribebex.PTrade.Margin.Views
{
    /// <summary>
    /// 委托确认
    /// </summary>
    public partial class MarginEntrustConfirmView
    {
        #region 构造函数
        public MarginEntrustConfirmView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
