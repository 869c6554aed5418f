namespace Bribebex.PTrade.DayTrade
{
    /// <summary>
    /// Compare-only stock types: no file shows the counter's codes, so each value is the member's own
    /// name, which no reply carries, and the branches that test them stay inert.
    /// </summary>
    internal static class StockTypes
    {
        public const string 港股通三方代码 = "StockTypes.港股通三方代码";

        public const string A = "StockTypes.A";

        public const string Fund = "StockTypes.Fund";
    }
}
