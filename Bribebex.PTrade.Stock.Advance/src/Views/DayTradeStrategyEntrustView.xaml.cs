using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// The dialog of DayTradeStrategyEntrustViewModel.
    /// </summary>
    public partial class DayTradeStrategyEntrustView : CWindow
    {
        public DayTradeStrategyEntrustView()
        {
            InitializeComponent();
        }
    }
}
