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

    /// <summary>
    /// Entrust properties of the multi-account one-key clear's orders, as chars: 001's limit "0" and market "U"
    /// (Constant.DICT_ENTRUST_PROP_0, Constant.MARKET_ENTRUST_PROP).
    /// </summary>
    internal enum EntrustPropEnum
    {
        Limited = '0',
        Market = 'U'
    }

    /// <summary>
    /// Entrust property of the limit orders: key "0", which 028 EntrustPanel always shows as 限价.
    /// </summary>
    internal static class CConstant
    {
        internal const string SYMBOL_PRICE_LIMIT = Constant.DICT_ENTRUST_PROP_0;
    }

    /// <summary>
    /// Link group of the handicap-sweep screen; the number is the one its name carries.
    /// </summary>
    internal enum GroupIndex
    {
        Group_4 = 4
    }
}

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Exchange whose quote market code the handicap-sweep monitor compares.
    /// </summary>
    internal enum MarketCode
    {
        SH
    }

    internal static class MarketCodeExtensions
    {
        /// <summary>
        /// The exchange's quote market code, as the market-code settings map the Shanghai exchange type.
        /// </summary>
        internal static string ToMarketCode(this MarketCode code)
        {
            return Constant.SH_EXCHANGE_TYPE.ExchangeTypeToMarketCode();
        }
    }
}
