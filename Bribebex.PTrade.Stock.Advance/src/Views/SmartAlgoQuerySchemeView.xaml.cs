namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for SmartAlgoQuerySchemeView.xaml
    /// </summary>
    public partial class SmartAlgoQuerySchemeView
    {
        public SmartAlgoQuerySchemeView()
        {
            // Creates the grid and its IsChecked column; nothing named in the XAML exists before
            // this runs.
            InitializeComponent();
        }
    }
}
