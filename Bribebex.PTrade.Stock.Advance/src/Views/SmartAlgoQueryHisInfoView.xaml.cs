namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for SmartAlgoQueryHisInfoView.xaml
    /// </summary>
    public partial class SmartAlgoQueryHisInfoView
    {
        public SmartAlgoQueryHisInfoView()
        {
            // Loads the XAML and assigns the named fields; HisIncomeInfosGrid and IncomeInfosGrid
            // stay null until this call returns.
            InitializeComponent();
        }
    }
}
