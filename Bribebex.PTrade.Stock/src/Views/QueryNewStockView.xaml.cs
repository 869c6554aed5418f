using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryNewStockView.xaml
    /// </summary>
    public partial class QueryNewStockView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryNewStockView()
        {
            // Builds NewStockGrid, which declares no columns, so whatever sets its rows also
            // decides which columns appear.
            InitializeComponent();
        }
    }
}
