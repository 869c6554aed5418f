using System.Windows.Controls;

namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for QueryFutuCapitalView.xaml
    /// </summary>
    public partial class QueryFutuCapitalView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryFutuCapitalView()
        {
            // Both grids share one cell and overlap; O32container sits on top.
            InitializeComponent();
        }
    }
}
