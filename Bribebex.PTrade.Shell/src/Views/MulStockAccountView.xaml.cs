namespace Bribebex.PTrade.Shell.Views
{
    using Bribebex.WPF.Controls;

    /// <summary>
    /// MulStockAccountView.xaml 的交互逻辑
    /// </summary>
    public partial class MulStockAccountView : CWindow
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the MulStockAccountView class.
        /// </summary>
        public MulStockAccountView()
        {
            // Builds the two account grids and their columns from XAML. Named elements stay null
            // until this runs.
            this.InitializeComponent();
        }

        #endregion
    }
}
