namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for SmartAlgoQuerySchemeDetailView.xaml
    /// </summary>
    public partial class SmartAlgoQuerySchemeDetailView
    {
        public SmartAlgoQuerySchemeDetailView()
        {
            // Builds the grid from the XAML, so the ComponentMarket and EntrustBS columns exist
            // only after this call.
            InitializeComponent();
        }
    }
}
