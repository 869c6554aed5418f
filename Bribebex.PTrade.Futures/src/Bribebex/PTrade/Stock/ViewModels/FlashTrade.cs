using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// Base of the flash-trade windows (006 FutuFlashTradeView): a plug-in that takes the quote,
    /// direction and price it is opened with.
    /// </summary>
    public abstract class FlashTrade : Plugin, IFlashTrade
    {
        public abstract void GetParam(FlashTradeData data);
    }
}
