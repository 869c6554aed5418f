namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// RiskStockNoticeView.xaml 的交互逻辑
    /// </summary>
    public partial class RiskStockNoticeView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the RiskStockNoticeView class.
        /// </summary>
        public RiskStockNoticeView()
        {
            // Loads this window's XAML layout. Anything declared there exists only after this
            // call.
            this.InitializeComponent();
        }

        #endregion
    }
}
