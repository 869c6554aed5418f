/*
 * Event payload wrapping one GridTradeOrder, set once by the constructor and read-only outside.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    class GridTradeOrderEventArgs : EventArgs
    {
        public GridTradeOrderEventArgs(GridTradeOrder order)
        {
            Order = order;
        }

        public GridTradeOrder Order { get; private set; }
    }
}
