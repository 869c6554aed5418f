/*
 * Defines a callback type taking grid trade info and order event arguments.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    internal class GridTradeInfoDelegates
    {
        public delegate void GridTradeInfoHandler(Bribebex.PTrade.Stock.Advance.Models.IGridTradeInfo info, GridTradeOrderEventArgs args);
    }
}
