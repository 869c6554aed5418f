namespace Bribebex.TradeApi
{
    public static partial class ExchangeType
    {
        /// <summary>The Beijing exchange that 074's position query clears as it clears HK (a compare-only token: no file gives its code).</summary>
        public const string BJ = "{ExchangeType:BJ}";
    }

    public static partial class Language
    {
        /// <summary>The success text that 074's bond-bid panel appends to the order number (its own name).</summary>
        public const string 委托成功 = "委托成功";
    }
}

namespace Bribebex.TradeApi
{
    /// <summary>The contract types that 033's repay-belt panel publishes as its contract list's filter (tokens: no file gives their codes, so the list keeps only contracts without a type).</summary>
    public static class ContractType
    {
        public const string MARGIN_SELL_RETURN = "{ContractType:MARGIN_SELL_RETURN}";
        public const string MARGIN_BUY_RETURN = "{ContractType:MARGIN_BUY_RETURN}";
    }
}
