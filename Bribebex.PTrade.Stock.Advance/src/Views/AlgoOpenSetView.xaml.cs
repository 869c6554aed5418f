using Bribebex.WPF.Controls;
namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// The view of the day-trade algo's rule settings (AlgoOpenSetViewModel), which no file held.
    /// </summary>
    public partial class AlgoOpenSetView : CWindow
    {
        public AlgoOpenSetView()
        {
            InitializeComponent();
        }
    }
}
