/*
 * CWindow code-behind whose layout comes from the paired XAML; the constructor only loads that
 * markup.
 */
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// DayTradeStrategyRiskSetView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeStrategyRiskSetView : CWindow
    {
        public DayTradeStrategyRiskSetView()
        {
            InitializeComponent();
        }
    }
}
