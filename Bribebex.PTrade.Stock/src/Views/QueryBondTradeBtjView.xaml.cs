namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>QueryBondTradeBtjView.xaml 的交互逻辑</summary>
    public partial class QueryBondTradeBtjView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="QueryBondTradeBtjView"/> class.</summary>
        public QueryBondTradeBtjView()
        {
            // Builds the grid declared in the XAML; the named column and view fields stay null
            // until this call runs, so nothing may touch them earlier.
            this.InitializeComponent();
        }

        #endregion
    }
}
