namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
        /// <summary>Process status and withdraw-message type that 018's new ETF trend compares (compare-only tokens made
        /// from their names: no file gives the values).</summary>
        public const string PROCESS = "PROCESS";
        public const string WITHDRAW_TYPE = "WITHDRAW_TYPE";
    }
}
