/*
 * Code-behind for a XAML view whose constructor only loads its markup; the class name's casing
 * differs from the file name.
 */
namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Markup;

    /// <summary>
    /// QueryBondRepoSZTransinfoView
    /// </summary>
    public partial class QueryBondRepoSZTransinfoView : IComponentConnector
    {
        #region 构造函数

        public QueryBondRepoSZTransinfoView()
        {
            InitializeComponent();
        }

        #endregion
    }

}
