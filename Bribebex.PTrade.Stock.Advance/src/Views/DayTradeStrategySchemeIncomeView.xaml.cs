/*
 * Code-behind for a CWindow; its constructor loads the window's layout from the paired XAML.
 */
using DevExpress.Xpf.Charts;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// DayTradeStrategySchemeIncomeView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeStrategySchemeIncomeView : CWindow
    {
        public DayTradeStrategySchemeIncomeView()
        {
            // Must run first, so that the named XAML elements exist before anything uses them.
            InitializeComponent();
        }
    }
}
