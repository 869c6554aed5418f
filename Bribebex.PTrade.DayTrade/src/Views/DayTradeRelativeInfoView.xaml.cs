/*
 * Code-behind for the day-trade related information window; it only loads the XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日交易窗体相关信息
    /// </summary>
    public partial class DayTradeRelativeInfoView : CWindow
    {
        public DayTradeRelativeInfoView()
        {
            this.InitializeComponent();
        }
    }
}
