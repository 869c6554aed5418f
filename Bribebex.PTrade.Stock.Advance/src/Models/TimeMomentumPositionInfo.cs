/*
 * Adds nothing to PositionQryResponse; it only gives that type a separate name.
 */
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class TimeMomentumPositionInfo : PositionQryResponse
    {
    }
}
