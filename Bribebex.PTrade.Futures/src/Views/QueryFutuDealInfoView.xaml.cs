namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for QueryFutuDealInfoView.xaml
    /// </summary>
    public partial class QueryFutuDealInfoView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryFutuDealInfoView"/> class.
        /// </summary>
        public QueryFutuDealInfoView()
        {
            // Loads both tables, which share one cell; O32container1 comes later in the markup, so
            // it renders above container1.
            InitializeComponent();
        }
    }
}
