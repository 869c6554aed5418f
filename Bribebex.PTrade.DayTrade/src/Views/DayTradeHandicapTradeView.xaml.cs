/*
 * WPF code-behind that only loads its markup and keeps no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 快速下单窗口
    /// </summary>
    public partial class DayTradeHandicapTradeView
    {
        public DayTradeHandicapTradeView()
        {
            // Builds the view from its XAML definition.
            InitializeComponent();
        }
    }
}
