using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Exchange type of the Shenzhen vote notices (001's Shenzhen exchange type, the trade API's
    /// ExchangeType.Szse).
    /// </summary>
    internal static class UserConstant
    {
        internal const string ExchangeSZ = Constant.SZ_EXCHANGE_TYPE;
    }

    /// <summary>
    /// Entrust property of the Shenzhen vote orders, as 033's QueryMarginSZVoteEntrustViewModel
    /// sends it in the same query.
    /// </summary>
    internal static class EntrustPropertyConst
    {
        internal const string ENTRUST_PROP_VOTE = "2";
    }
}
