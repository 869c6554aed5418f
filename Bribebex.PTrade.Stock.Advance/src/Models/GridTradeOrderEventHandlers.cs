namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Raised by a grid trade for each order or withdrawal it places.
    /// </summary>
    internal delegate void EntrustCallback(IGridTradeInfo info, GridTradeOrderEventArgs e);

    /// <summary>
    /// Raised by a grid strategy for each order or withdrawal it places.
    /// </summary>
    internal delegate void ExecuteOrderEventHandler(IGridTradeInfo info, GridTradeOrderEventArgs e);
}
