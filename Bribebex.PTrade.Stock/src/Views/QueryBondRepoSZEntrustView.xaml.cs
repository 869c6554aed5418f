/*
 * Code-behind for a WPF UserControl; all of its visible structure is declared in XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryBondRepoSZEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryBondRepoSZEntrustView : UserControl
    {
        public QueryBondRepoSZEntrustView()
        {
            // Creates the child elements described in the XAML before the control is displayed.
            InitializeComponent();
        }
    }
}
