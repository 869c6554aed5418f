/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryFundCapitalView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryHKCapitalView : UserControl
    {

        public QueryHKCapitalView()
        {
            InitializeComponent();

        }
    }




}
