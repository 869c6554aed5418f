/*
 * WPF code-behind whose only work is loading the view's markup when it is built.
 */
using System.Windows;
using System.Windows.Controls;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.ViewModels;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日委托撤单View
    /// </summary>
    public partial class DayTradeDelayWithdrawView
    {
        public DayTradeDelayWithdrawView()
        {
            // Builds the elements declared in XAML; none exist before this call.
            InitializeComponent();
        }
    }
}
