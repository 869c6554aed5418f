namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for QueryFutuEntrustView.xaml
    /// </summary>
    public partial class QueryFutuEntrustView
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryFutuEntrustView()
        {
            // Both order grids share one cell; O32container1 sits on top.
            InitializeComponent();
        }
    }
}
