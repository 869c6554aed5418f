namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// MultiAccountPasswordAddView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiAccountPasswordAddView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the MultiAccountPasswordAddView class.
        /// </summary>
        public MultiAccountPasswordAddView()
        {
            // Loads this window's XAML layout. Anything declared there exists only after this
            // call.
            this.InitializeComponent();
        }

        #endregion
    }
}
