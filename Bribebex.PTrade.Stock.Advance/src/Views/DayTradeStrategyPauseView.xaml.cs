using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// The dialog of DayTradeStrategyPauseViewModel.
    /// </summary>
    public partial class DayTradeStrategyPauseView : CWindow
    {
        public DayTradeStrategyPauseView()
        {
            InitializeComponent();
        }
    }
}
