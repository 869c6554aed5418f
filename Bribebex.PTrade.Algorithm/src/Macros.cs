namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// Names the algorithms log under.
    /// </summary>
    internal static class Macros
    {
        public const string PTRADE_APPNAME = "PTrade";
    }
}
