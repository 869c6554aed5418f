/*
 * Code-behind for the day-trade entrust confirmation window; it only loads the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日交易窗体委托确认
    /// </summary>
    public partial class DayTradeEntrustConfirmView : CWindow
    {
        public DayTradeEntrustConfirmView()
        {
            this.InitializeComponent();
        }
    }
}
