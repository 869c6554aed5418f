namespace Bribebex.PTrade.Shell.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    ///   NoticeBrowserPageView.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeBrowserPageView : UserControl
    {
        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the NoticeBrowserPageView class.
        /// </summary>
        public NoticeBrowserPageView()
        {
            // Creates the Browser control from XAML. Navigation must wait until this call has run.
            this.InitializeComponent();
        }

        #endregion
    }
}
