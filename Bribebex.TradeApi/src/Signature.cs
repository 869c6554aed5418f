namespace Bribebex.TradeApi
{
    /// <summary>
    /// The signature field that the algorithm functions (5180xxx, 5181xxx) take first: its field
    /// name and the value sent in it, which the login sets.
    /// </summary>
    internal static class Signature
    {
        public const string queryParam = "query_param";

        public static string FunctionSignature { get; set; } = string.Empty;
    }
}
