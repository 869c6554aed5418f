namespace Bribebex.PTrade.Core
{
    public static class Constants
    {
        /// <summary>The "yes" of a system-config flag (as the shell compares FZ_AI, FZ_XC).</summary>
        public const string SYS_YES = "YES";
    }
}
