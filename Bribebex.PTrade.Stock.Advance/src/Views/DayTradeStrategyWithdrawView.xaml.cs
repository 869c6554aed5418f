/*
 * Window code-behind deriving from CWindow, holding no logic beyond building its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.Advance.Views
{
    /// <summary>
    /// DayTradeStrategyWithdrawView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeStrategyWithdrawView : CWindow
    {
        public DayTradeStrategyWithdrawView()
        {
            // Generated from the XAML; it parses the markup and wires up the named elements.
            InitializeComponent();
        }
    }
}
