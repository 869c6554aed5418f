namespace Bribebex.PTrade.Swap.Views
{
    using System.Windows.Controls;


    /// <summary>
    /// QuerySwapEntrustView
    /// </summary>
    public partial class QuerySwapEntrustView : UserControl {

        public QuerySwapEntrustView() {
            InitializeComponent();
        }
    }
}
