using System.Windows.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// AlgoTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class AlgoTradeView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AlgoTradeView()
        {
            // Loads the declared layout; anything reading controls defined there must come after
            // this call.
            InitializeComponent();
        }
    }
}
