namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// QueryAgreementContentView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryAgreementContentView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the QueryAgreementContentView class.
        /// </summary>
        public QueryAgreementContentView()
        {
            // Loads this window's XAML layout. Anything declared there exists only after this
            // call.
            this.InitializeComponent();
        }

        #endregion
    }
}
