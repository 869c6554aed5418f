namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
        /// <summary>The "yes" of a system-config flag (as the shell compares FZ_AI, FZ_XC).</summary>
        public const string SYS_YES = "YES";

        /// <summary>HK exchange types that 018's HK deal tab keeps: Hongkong is the trade API's HK code; HKOption a compare-only token (no file gives its code).</summary>
        public static class ExchangeType
        {
            public const string Hongkong = Bribebex.TradeApi.ExchangeType.HKEx;
            public const string HKOption = "{ExchangeType:HKOption}";
        }
    }
}
