/*
 * Declares two callback shapes for this module, one taking an order's entrust info and one taking
 * a sell price then a buy price, plus a region class that adds no members of its own.
 */
using System.Windows.Controls;
using System.Windows;
using QUABERIX.Common.Models;
using SELLAFEN.DataCenter;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;
using System.Linq.Expressions;
using TORREBEX.WPF.Core;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 下单事件处理器
    /// </summary>
    /// <param name="transform"></param>
    public delegate void OrderHandler(EntrustInfo transform);

    /// <summary>
    /// 当前价模式显示处理器,用于曲线备份
    /// </summary>
    /// <param name="showBuyPrice"></param>
    public delegate void ShowHandler(decimal showSellPrice, decimal showBuyPrice);

    class FutureGeneral : Region
    {
    }
}
