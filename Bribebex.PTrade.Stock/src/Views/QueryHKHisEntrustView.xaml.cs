using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryHKHisEntrustView.xaml
    /// </summary>
    public partial class QueryHKHisEntrustView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryHKHisEntrustView()
        {
            // Builds the grid declared in the XAML; the columns are matched to row properties by
            // FieldName, so renaming a row property empties its column.
            InitializeComponent();
        }
    }
}
