/*
 * WPF user control code-behind whose constructor only builds its XAML-declared element tree.
 */
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryStockHisDealView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStockHisDealView : UserControl
    {
        public QueryStockHisDealView()
        {
            // Named XAML elements stay null until this generated call runs.
            InitializeComponent();
        }
    }
}
