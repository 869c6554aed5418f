/*
 * Code-behind for a XAML view whose constructor only loads its markup, so all content comes from
 * XAML.
 */
namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Markup;

    /// <summary>
    /// OnlineVoteResultView
    /// </summary>
    public partial class OnlineVoteResultView : IComponentConnector
    {
        #region 构造函数

        public OnlineVoteResultView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
