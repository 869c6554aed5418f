namespace Bribebex.PTrade.Swap.Views
{
    using System.Windows.Controls;


    /// <summary>
    /// QuerySwapDealView
    /// </summary>
    public partial class QuerySwapDealView : UserControl {

        public QuerySwapDealView() {
            InitializeComponent();
        }
    }
}
