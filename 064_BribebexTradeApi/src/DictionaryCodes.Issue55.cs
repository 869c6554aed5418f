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
