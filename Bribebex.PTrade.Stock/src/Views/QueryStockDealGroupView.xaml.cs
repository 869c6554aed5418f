/*
 * WPF user control code-behind whose visible content is declared in the paired XAML markup.
 */
using Bribebex.PTrade.Stock.ViewModels;
using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// QueryStockDealGroupView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryStockDealGroupView : UserControl
    {
        public QueryStockDealGroupView()
        {
            // Builds the controls declared in XAML; without this call the view would render empty.
            InitializeComponent();
        }
    }
}
