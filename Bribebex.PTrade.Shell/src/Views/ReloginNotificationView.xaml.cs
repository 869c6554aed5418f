namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// ReloginNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class ReloginNotificationView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ReloginNotificationView class.
        /// </summary>
        public ReloginNotificationView()
        {
            // Creates the OKBtn and CanBtn buttons from XAML. Handlers must be wired after this
            // call.
            this.InitializeComponent();
        }

        #endregion
    }
}
