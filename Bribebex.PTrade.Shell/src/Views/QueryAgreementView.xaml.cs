namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// QueryAgreementView.xaml 的交互逻辑
    /// </summary>
    public partial class QueryAgreementView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the QueryAgreementView class.
        /// </summary>
        public QueryAgreementView()
        {
            // Creates DetailInfosGrid with its IsChecked column. The grid is null until this call
            // runs.
            this.InitializeComponent();
        }

        #endregion
    }
}
