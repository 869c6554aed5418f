namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// QueryLimitShareHolderQuoteView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryLimitShareHolderQuoteView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="QueryLimitShareHolderQuoteView"/> class.</summary>
        public QueryLimitShareHolderQuoteView()
        {
            // Loads the shareholder quota grid; its columns, including EnableAmount1 to
            // EnableAmount3, exist as fields only once this call has run.
            this.InitializeComponent();
        }
        #endregion
    }
}
