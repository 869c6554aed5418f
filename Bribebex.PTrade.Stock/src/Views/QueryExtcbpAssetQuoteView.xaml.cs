namespace Bribebex.PTrade.Stock.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// QueryExtcbpAssetQuoteView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryExtcbpAssetQuoteView : UserControl
    {
        #region Constructors/Destructors

        /// <summary>Initializes a new instance of the <see cref="QueryExtcbpAssetQuoteView"/> class.</summary>
        public QueryExtcbpAssetQuoteView()
        {
            // Loads the quota grid from XAML; gridDetail and viewDetail are only assigned by this
            // call, so code using them must come after it.
            this.InitializeComponent();
        }
        #endregion
    }
}
