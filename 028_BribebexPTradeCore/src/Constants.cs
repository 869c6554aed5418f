namespace Bribebex.PTrade.Core
{
    public static class Constants
    {
        /// <summary>The "yes" of a system-config flag (as the shell compares FZ_AI, FZ_XC).</summary>
        public const string SYS_YES = "YES";

        /// <summary>HK exchange types that 018's HK deal tab keeps (compare-only tokens: no file gives their codes).</summary>
        public static class ExchangeType
        {
            public const string Hongkong = "{ExchangeType:Hongkong}";
            public const string HKOption = "{ExchangeType:HKOption}";
        }
    }
}
