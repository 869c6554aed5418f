/*
 * Code-behind for the day-trade mouse trading window; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日交易窗体交易界面
    /// </summary>
    public partial class DayTradeMouseTradeView : CWindow
    {
        public DayTradeMouseTradeView()
        {
            this.InitializeComponent();
        }
    }
}
