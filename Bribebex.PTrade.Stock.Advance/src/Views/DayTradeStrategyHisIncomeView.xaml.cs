/*
 * CWindow code-behind whose constructor does nothing beyond loading its XAML layout.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// DayTradeStrategyHisIncomeView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeStrategyHisIncomeView : CWindow
    {
        public DayTradeStrategyHisIncomeView()
        {
            // Must precede any code touching XAML-named controls.
            InitializeComponent();
        }
    }
}
