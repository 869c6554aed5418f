namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// MultiAccountAddView.xaml 的交互逻辑
    /// </summary>
    public partial class MultiAccountAddView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the MultiAccountAddView class.
        /// </summary>
        public MultiAccountAddView()
        {
            // Loads the XAML and creates SectionBox. Code must not reach SectionBox before this
            // call.
            this.InitializeComponent();
        }

        #endregion
    }
}
