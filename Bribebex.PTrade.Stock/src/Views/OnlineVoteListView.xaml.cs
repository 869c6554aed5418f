/*
 * Code-behind for a CWindow-based window whose constructor only loads the layout and elements
 * declared in its XAML markup.
 */
namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Markup;

    using Bribebex.WPF.Controls;

    /// <summary>
    /// 网络投票列表
    /// </summary>
    public partial class OnlineVoteListView : CWindow, IComponentConnector
    {
        #region 构造函数

        public OnlineVoteListView()
        {
            InitializeComponent();
        }

        #endregion
    }

}
