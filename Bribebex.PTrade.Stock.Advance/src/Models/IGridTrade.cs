/*
 * Interfaces exposing a grid trade's log plugin and data service, and a trade's read-only id, code
 * and name.
 */
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public interface IGridTrade
    {
        ILogPlugin LogPlugin { get; }

        GridTradePlusDataService DataService { get; }
    }

    public interface IGridTradeInfo
    {
        string TradeId { get; }

        string TradeCode { get; }

        string TradeName { get; }
    }
}
