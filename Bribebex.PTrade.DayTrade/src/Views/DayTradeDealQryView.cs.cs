/*
 * WPF code-behind for a view that loads its markup and keeps no state or logic of its own.
 */
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.DayTrade.Models;
using System.Windows;
using System.Windows.Controls;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.DayTrade.ViewModels;

namespace Bribebex.PTrade.DayTrade.Views
{
    /// <summary>
    /// 当日成交查询View
    /// </summary>
    public partial class DayTradeDealQryView
    {
        public DayTradeDealQryView()
        {
            // Loads the XAML and builds its named elements, so it must run before they are used.
            InitializeComponent();
        }
    }
}
