// Stand-ins (named in the README) for classes of another program that 018's time-momentum screen
// calls, written with only the members called; and the keys and extension calls it uses that no
// file gives.
using System.Collections.Generic;
using System.Linq;
using QUABERIX.Adapter.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Another program's application context: the stock its screens select first and the query
    /// plug-ins it holds.
    /// </summary>
    public class AppContext
    {
        public static AppContext Current { get; } = new AppContext();

        /// <summary>The stock a screen selects before the user picks one (no file gives it: an opaque token).</summary>
        public string StockTestId { get; } = "{AppContext:StockTestId}";

        /// <summary>The query plug-ins the program exports.</summary>
        public IEnumerable<IQueryPlugin> PluginServices => IoC.GetAll<IQueryPlugin>();
    }

    /// <summary>
    /// Another program's application: its default quote destination (no file gives it: an opaque token).
    /// </summary>
    public static class App
    {
        public const string defaulfDest = "{App:defaulfDest}";
    }

    /// <summary>
    /// Another program's trade API: whether a trade user is logged in.
    /// </summary>
    public static class YJApi
    {
        public static bool IsLogin => ((Global)IoC.Get<Bribebex.TradeApi.IGlobal>()).SecuUser != null;
    }

    /// <summary>
    /// The stock codes the time-momentum pre-open monitor passes over: the quote's short stock
    /// types, which no file names (an opaque token), so none is passed over.
    /// </summary>
    internal static class StockTypeHelper
    {
        internal const string QuoteShortStockTypes = "{StockTypeHelper:QuoteShortStockTypes}";

        internal static bool IsQuoteShortStockType(string stockCode)
        {
            return QuoteShortStockTypes.Split(',').Contains(stockCode);
        }
    }

    /// <summary>
    /// Names of the time-momentum screen's saved files (own-name keys; the account fills the slot).
    /// </summary>
    internal static class TimeMomentumKeys
    {
        internal const string TimeMomentumTradeInfo = "TimeMomentumTradeInfo_{0}";
        internal const string TimeMomentumBlacklistInfo = "TimeMomentumBlacklistInfo_{0}";
        internal const string TimeMomentumTradeParam = "TimeMomentumTradeParam_{0}";
    }

    /// <summary>
    /// Calls the time-momentum screen makes in another program's form.
    /// </summary>
    internal static class TimeMomentumExtensions
    {
        /// <summary>
        /// Runs a query plug-in's command: the one command this version's plug-ins have is their refresh.
        /// </summary>
        internal static void ExecuteCommand(this IQueryPlugin plugin, string command)
        {
            plugin.OnRefresh();
        }

        /// <summary>
        /// Subscribes the subscriber to the given codes of each market, both given by number; the
        /// adapter pushes whole snapshots, so the field ids select nothing.
        /// </summary>
        internal static void Subscribe(this IQuoteBase quote, object subscriber, int[] marketIds, int[] fieldIds, int[] codes)
        {
            foreach (var marketId in marketIds)
            {
                foreach (var code in codes)
                {
                    quote.Subscribe(code.ToString(), marketId.ToString(), subscriber);
                }
            }
        }
    }
}
