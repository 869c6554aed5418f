namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for SmartAlgoTradeView.xaml
    /// </summary>
    public partial class SmartAlgoTradeView
    {
        public SmartAlgoTradeView()
        {
            // Loads the XAML, which holds only an empty Grid, so this view has no named elements
            // to reach.
            InitializeComponent();
        }
    }
}
