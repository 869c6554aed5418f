namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// QueryMoneyMarketFundEntrustView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryMoneyMarketFundEntrustView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="QueryMoneyMarketFundEntrustView"/> class.</summary>
        public QueryMoneyMarketFundEntrustView()
        {
            // Loads the order grid declared in XAML; any code that reads grid, view or a column
            // field must run after this call, never before it.
            this.InitializeComponent();
        }
        #endregion
    }
}
