namespace Bribebex.PTrade.Swap.Views
{
    using System.Windows.Controls;


    /// <summary>
    /// QuerySwapPositionView
    /// </summary>
    public partial class QuerySwapPositionView : UserControl {

        public QuerySwapPositionView() {
            InitializeComponent();
        }
    }
}
