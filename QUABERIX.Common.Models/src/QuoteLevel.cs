namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 行情级别。
    /// </summary>
    public enum QuoteLevel
    {
        SimpleQuote = 0,
        Level1 = 1,
        Level2 = 2
    }
}
