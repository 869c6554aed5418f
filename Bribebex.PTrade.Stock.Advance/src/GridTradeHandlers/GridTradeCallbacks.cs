/*
 * Declares a nested void delegate type whose methods receive a grid trade info object and its
 * order event arguments.
 */
using System.Windows;

using System.Windows.Controls;



namespace GridTradeHandlers
{
    class GridTradeCallbacks
    {
        public delegate void GridTradeUpdateHandler(Bribebex.PTrade.Stock.Advance.Models.IGridTradeInfo info, Bribebex.PTrade.Stock.Advance.Models.GridTradeOrderEventArgs args);
    }
}
