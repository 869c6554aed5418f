using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Entrust property of the ordinary buy/sell orders: the code the other order paths send for
    /// them (001 Constant.DEAL_ENTRUST_PROP, 028 DayTradeSecuService).
    /// </summary>
    internal static class EntrustPropConst
    {
        internal const string Normal = Constant.DEAL_ENTRUST_PROP;
    }
}
