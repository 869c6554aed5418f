using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Menu.Trade.Plugins.RationalMarket
{
    /// <summary>
    /// 投顾市场: the market plug-in that the trade page (TradeViewModel) asks for before its trade
    /// plug-in, and that the trade tree (ScenarizedTradeViewModel) puts in link group 100 outside the
    /// quick modes. Neither page shows it; it is asked for under its full name.
    /// </summary>
    [Export("Bribebex.PTrade.Menu.Trade.Plugins.RationalMarket.TianJiDaTongPlugin", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class TianJiDaTongPlugin : Plugin
    {
    }
}
