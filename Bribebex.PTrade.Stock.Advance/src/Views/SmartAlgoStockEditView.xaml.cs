using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for SmartAlgoStockEditView.xaml
    /// </summary>
    public partial class SmartAlgoStockEditView
    {
        public SmartAlgoStockEditView()
        {
            // Assigns the QuaberixQuoteKeyboardWizard field; any code that touches it must run after
            // this call.
            InitializeComponent();
        }
    }
}
