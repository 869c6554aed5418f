namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 市场配置中的代码类别（codeType），与 "option" 并列 (a compare-only token of its own name: no
    /// file gives the value, so the exercise panel finds no market code and asks its snapshot without one).
    /// </summary>
    internal static class QuoteCodeTypes
    {
        public const string EXCHANGE = "{QuoteCodeTypes:EXCHANGE}";
    }
}
