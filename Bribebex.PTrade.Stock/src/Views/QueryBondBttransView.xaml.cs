/*
 * Code-behind for a XAML view whose constructor only loads its markup, so all content comes from
 * XAML.
 */
namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Markup;

    /// <summary>
    /// QueryBondBttransView
    /// </summary>
    public partial class QueryBondBttransView : IComponentConnector
    {
        #region 构造函数

        public QueryBondBttransView()
        {
            InitializeComponent();
        }

        #endregion
    }

}
