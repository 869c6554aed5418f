namespace Bribebex.PTrade.Core
{
    public static partial class Constants
    {
        /// <summary>The market that 033's urgent-trade panel sets as its exchange type (a token: no file gives its code).</summary>
        public const string ChinaMarket = "{Constants:ChinaMarket}";
    }
}
