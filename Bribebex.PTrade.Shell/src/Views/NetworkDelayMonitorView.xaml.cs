namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// NetworkDelayMonitorView.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkDelayMonitorView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the NetworkDelayMonitorView class.
        /// </summary>
        public NetworkDelayMonitorView()
        {
            // Creates chartControl and its pane from XAML. Series or data must be attached after
            // this call.
            this.InitializeComponent();
        }

        #endregion
    }
}
