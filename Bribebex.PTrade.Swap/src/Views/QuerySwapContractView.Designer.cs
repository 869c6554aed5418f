namespace Bribebex.PTrade.Swap.Views
{
    using System.Windows.Controls;


    /// <summary>
    /// QuerySwapContractView
    /// </summary>
    public partial class QuerySwapContractView : UserControl {

        public QuerySwapContractView() {
            InitializeComponent();
        }
    }
}
