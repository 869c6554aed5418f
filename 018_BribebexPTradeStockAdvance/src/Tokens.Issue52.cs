// Issue 52's tokens (named in the README): values that no file of the tree gives. Each string is an opaque
// token made from the member's own name, each number one that no counter sends, so a comparison with a
// counter or configuration value never matches; where another file gives the value, the comment names it.
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Fields of the algo scheme pushes that AlgoDataCenter.SchemeDataPushEvent reads (tokens: a push
    /// carries none of them, so every scheme push is taken as a scheme row, never as an instruction row).</summary>
    internal static class FieldDefine
    {
        internal const string mcode = "{FieldDefine:mcode}";
        internal const string WTFS = "{FieldDefine:WTFS}";
        internal const string market = "{FieldDefine:market}";
    }

    /// <summary>Algo strategy class of the day-trade strategies, compared with the counter's strategy class
    /// (compared only, like LeafGroup's negative ids: it matches no class the counter sends).</summary>
    public enum TcaStrategyClass
    {
        DayTrade = -1
    }

    /// <summary>Directions of a scheme's instructions.</summary>
    internal static class QuoteConstants
    {
        /// <summary>The sell leg: 064's EntrustBs.Sell, as AlgoBarT0EntrustViewModel compares the same rows.</summary>
        internal static readonly string EntrustDirection_Sell = Bribebex.TradeApi.EntrustBs.Sell.ToString();
        /// <summary>The buy leg: 064's EntrustBs.Buy.</summary>
        internal static readonly string EntrustDirection_Buy = Bribebex.TradeApi.EntrustBs.Buy.ToString();
    }

    /// <summary>System-config items the algo scheme order screen reads (own-name keys; the shipped settings hold
    /// them empty, read as false).</summary>
    internal static class SystemConfigKeys
    {
        internal const string IsCalculatePositionRatio = "SystemConfigKeys/IsCalculatePositionRatio";
        internal const string AlgoJinNAStrategy = "SystemConfigKeys/AlgoJinNAStrategy";
    }

    /// <summary>Values the algo scheme order screen compares.</summary>
    internal static class Dictionarys
    {
        /// <summary>Algo type of the JinNA strategies in the algo strategy list (token: no entry has it).</summary>
        internal const string StrategyAlogType_JinNA = "{Dictionarys:StrategyAlogType_JinNA}";
        /// <summary>Ended scheme and instruction statuses, as AlgoBarT0EntrustViewModel counts them.</summary>
        internal static readonly char[] AlgoSchemeOrderStatus_EndStatuss = { '3', '4', '5' };
        /// <summary>The RMB money type, as 001's SecuTradeData picks the capital row by.</summary>
        internal const string MoneyType_RMB = "0";
    }

    /// <summary>Code filters of the quote keyboard wizard (tokens: they name no market of the keyboard's list).</summary>
    internal static class CodeEditFilterType
    {
        internal const string SH = "{CodeEditFilterType:SH}";
        internal const string SZ = "{CodeEditFilterType:SZ}";
        internal const string All = "{CodeEditFilterType:All}";
    }

    /// <summary>Exchange types of the algo basket's stock rows: SH and SZ are 064's ExchangeType.Sse and Szse; BJ and
    /// ZZHY are tokens (no file gives them: a BJ row is padded as an SH one, and a stock of another venue gets a type
    /// that matches no market).</summary>
    internal static class StockExchangeType
    {
        internal const string SH = Bribebex.TradeApi.ExchangeType.Sse;
        internal const string SZ = Bribebex.TradeApi.ExchangeType.Szse;
        internal const string BJ = "{StockExchangeType:BJ}";
        internal const string ZZHY = "{StockExchangeType:ZZHY}";
    }
}
