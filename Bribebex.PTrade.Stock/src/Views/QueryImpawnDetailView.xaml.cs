using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryImpawnDetailView.xaml
    /// </summary>
    public partial class QueryImpawnDetailView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryImpawnDetailView()
        {
            // Builds three grids that share FieldNames such as StockCode and ExchangeType, so each
            // must keep its own x:Name prefix.
            InitializeComponent();
        }
    }
}
