namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>QueryMoneyMarketFundDealView.xaml 的交互逻辑</summary>
    public partial class QueryMoneyMarketFundDealView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="QueryMoneyMarketFundDealView"/> class.</summary>
        public QueryMoneyMarketFundDealView()
        {
            // Builds the deal grid from XAML; the grid, view and column fields it names are null
            // before this call, so it must stay first.
            this.InitializeComponent();
        }

        #endregion
    }
}
