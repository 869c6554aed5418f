/*
 * Code-behind for a WPF user control whose whole layout lives in its XAML.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryStockCapitalView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStockCapitalView : UserControl
    {
        public QueryStockCapitalView()
        {
            // Loads the XAML-defined child elements; without this call the control would show
            // nothing.
            InitializeComponent();
        }
    }
}
