using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// The dialog of DayTradeStrategyStartViewModel.
    /// </summary>
    public partial class DayTradeStrategyStartView : CWindow
    {
        public DayTradeStrategyStartView()
        {
            InitializeComponent();
        }
    }
}
