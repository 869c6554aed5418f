/*
 * A WPF user control whose behaviour lives entirely in its XAML and bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// 上交所LOF基金委托查询
    /// </summary>
    public partial class QuerySHLOFEntrustView : UserControl
    {
        public QuerySHLOFEntrustView()
        {
            // Must stay the constructor's first step before any element is used.
            InitializeComponent();
        }
    }
}
