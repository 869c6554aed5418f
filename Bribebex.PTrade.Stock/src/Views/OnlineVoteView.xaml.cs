/*
 * Code-behind for a XAML view; the constructor's only work is loading the markup-declared layout.
 */
namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Markup;

    /// <summary>
    /// 网络投票类型
    /// </summary>
    public partial class OnlineVoteView : IComponentConnector
    {
        #region 构造函数

        public OnlineVoteView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
