namespace Bribebex.TradeApi
{
    /// <summary>
    /// Text forms of the values that the option API's key-value requests carry.
    /// </summary>
    internal static class UfxUtils
    {
        /// <summary>An option price as text, to the 0.0001 tick of option prices.</summary>
        public const string UfxPriceOption = "0.0000";
    }
}
