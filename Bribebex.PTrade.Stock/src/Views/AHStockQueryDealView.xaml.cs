namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// AHStockQueryDealView.xaml 的交互逻辑
    /// </summary>
    public partial class AHStockQueryDealView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="AHStockQueryDealView"/> class.</summary>
        public AHStockQueryDealView()
        {
            // Creates the deal grid from XAML; the named grid, view and columns are only assigned
            // here, so no access may come earlier.
            this.InitializeComponent();
        }
        #endregion

    }
}
