/*
 * WPF code-behind with no logic beyond loading the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// FastTradeView.xaml 的交互逻辑
    /// </summary>
    public partial class DayTradeFastTradeView
    {
        public DayTradeFastTradeView()
        {
            // Creates the elements declared in the markup before the view is shown.
            InitializeComponent();
        }
    }
}
