using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryHKPriceView.xaml
    /// </summary>
    public partial class QueryHKPriceView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryHKPriceView()
        {
            // Builds both grids; the second one binds BeginPrice, EndPrice and StepPrice but has
            // no SpreadType column.
            InitializeComponent();
        }
    }
}
