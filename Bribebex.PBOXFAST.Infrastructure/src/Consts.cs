namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Command-line switches that Global.Load reads to choose the run mode.
    /// </summary>
    internal static class Consts
    {
        public static class CmdLinks
        {
            public const string XQB_AGENTMODE = "-agentmode";
            public const string NO_QUOTE_PARAM = "-noquote";
        }
    }
}
