using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Exchange type of the Shenzhen vote notices (the securities exchange type, as 033's vote
    /// queries compare it).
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
