namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
        // The day's order queries 019's simple basket shows (InitPlugins): the exports of 074's stock,
        // 033's margin and 023's option order queries.
        public const string QueryStockEntrust = Bribebex.PBOXFAST.Infrastructure.Constant.PLUGIN_QUERY_STOCK_ENTRUST;
        public const string QueryCreditEntrust = "QueryMarginEntrustViewModel";
        public const string QueryOptiEntrust = "QueryOptionEntrustViewModel";
    }
}
