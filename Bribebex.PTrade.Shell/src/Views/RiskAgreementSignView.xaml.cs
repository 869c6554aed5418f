namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// RiskAgreementSignView.xaml 的交互逻辑
    /// </summary>
    public partial class RiskAgreementSignView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the RiskAgreementSignView class.
        /// </summary>
        public RiskAgreementSignView()
        {
            // Loads this window's XAML layout. Anything declared there exists only after this
            // call.
            this.InitializeComponent();
        }

        #endregion
    }
}
