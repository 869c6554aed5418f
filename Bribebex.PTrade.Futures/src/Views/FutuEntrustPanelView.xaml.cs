namespace Bribebex.PTrade.Futures.Views
{
    /// <summary>
    /// Interaction logic for FutuEntrustPanelView.xaml
    /// </summary>
    public partial class FutuEntrustPanelView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FutuEntrustPanelView"/> class.
        /// </summary>
        public FutuEntrustPanelView()
        {
            // Builds the panel from its XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
