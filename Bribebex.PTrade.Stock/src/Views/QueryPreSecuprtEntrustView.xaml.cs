using System.Windows;
using Bribebex.PTrade.Stock.ViewModels;

namespace Bribebex.PTrade.Stock.Views
{
    /// <summary>
    /// Interaction logic for QueryPreSecuprtEntrustView.xaml
    /// </summary>
    public partial class QueryPreSecuprtEntrustView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryPreSecuprtEntrustView()
        {
            // Builds the grid; any FieldName with no matching row property leaves that column
            // blank without raising an error.
            InitializeComponent();
        }
    }
}
