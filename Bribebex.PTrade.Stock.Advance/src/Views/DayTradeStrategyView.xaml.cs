namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// Interaction logic for DayTradeStrategyView.xaml
    /// </summary>
    public partial class DayTradeStrategyView
    {
        public DayTradeStrategyView()
        {
            // Builds the monitor grid and the four tab grids; MonitorInfoView and each container
            // are null before this call.
            InitializeComponent();
        }
    }
}
