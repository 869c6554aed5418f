namespace Bribebex.TradeApi
{
    public static partial class ExchangeType
    {
        // The futures exchanges 006's flash-trade window compares with: SHFE and INE as 006's order
        // panel compares them; no file gives the _LOCAL variants, so they are compare-only tokens.
        public const string SHFE = "SHFE";
        public const string INE = "INE";
        public const string SHFE_LOCAL = "{ExchangeType:SHFE_LOCAL}";
        public const string INE_LOCAL = "{ExchangeType:INE_LOCAL}";
    }
}
