/*
 * Code-behind for a WPF user control whose layout comes from its XAML.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.Views
{
    public partial class QueryBondTradeEntrustView : UserControl
    {
        public QueryBondTradeEntrustView()
        {
            // Builds the XAML-declared elements; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
