namespace Bribebex.PTrade.Option
{
    /// <summary>
    /// 市场配置中的代码类别（codeType），与 "option" 并列
    /// </summary>
    internal static class QuoteCodeTypes
    {
        public const string EXCHANGE = "exchange";
    }
}
