/*
 * Code-behind for the day-trade keyboard trading window; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日交易键盘交易界面
    /// </summary>
    public partial class DayTradeKeyboardTradeView : CWindow
    {
        public DayTradeKeyboardTradeView()
        {
            this.InitializeComponent();
        }
    }
}
