namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// A code type (codeType) of the market settings, beside "option" (a compare-only token of its own name: no
    /// file gives the value, so the exercise panel finds no market code and asks its snapshot without one).
    /// </summary>
    internal static class QuoteCodeTypes
    {
        public const string EXCHANGE = "{QuoteCodeTypes:EXCHANGE}";
    }
}
