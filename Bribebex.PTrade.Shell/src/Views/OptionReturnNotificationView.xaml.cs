namespace Bribebex.PTrade.Shell.Views
{
    using System.Windows.Controls;

    /// <summary>
    ///   OptionReturnNotificationView.xaml 的交互逻辑
    /// </summary>
    public partial class OptionReturnNotificationView : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the OptionReturnNotificationView class.
        /// </summary>
        public OptionReturnNotificationView()
        {
            // Creates gridSecuReturn and its seven columns from XAML, so they are usable only
            // after this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
