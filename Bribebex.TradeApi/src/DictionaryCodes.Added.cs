namespace Bribebex.TradeApi
{
    public static partial class ExchangeType
    {
        /// <summary>The Beijing exchange that 074's position query clears as it clears HK (a compare-only token: no file gives its code).</summary>
        public const string BJ = "{ExchangeType:BJ}";
    }

    public static partial class Language
    {
        /// <summary>The success text that 074's bond-bid panel appends to the order number (its own name).</summary>
        public const string 委托成功 = "委托成功";
    }

    /// <summary>The contract types that 033's repay-belt panel publishes as its contract list's filter (tokens: no file gives their codes, so the list keeps only contracts without a type).</summary>
    public static class ContractType
    {
        public const string MARGIN_SELL_RETURN = "{ContractType:MARGIN_SELL_RETURN}";
        public const string MARGIN_BUY_RETURN = "{ContractType:MARGIN_BUY_RETURN}";
    }

    public static partial class ExchangeType
    {
        // The futures exchanges 006's flash-trade window compares with: SHFE and INE as 006's order
        // panel compares them; no file gives the _LOCAL variants, so they are compare-only tokens.
        public const string SHFE = "SHFE";
        public const string INE = "INE";
        public const string SHFE_LOCAL = "{ExchangeType:SHFE_LOCAL}";
        public const string INE_LOCAL = "{ExchangeType:INE_LOCAL}";
    }

    public static partial class Language
    {
        /// <summary>Texts of 018's fast-trade panel's batch order reply: no file gives them, so they are tokens made
        /// from their names, bracketed so that string.Format takes them (the boxes show the token, without the
        /// format arguments).</summary>
        public const string Tinfo = "[Language:Tinfo]";
        public const string Success = "[Language:Success]";
        public const string FastTradePanelViewModel_SecuBatchEntrust_batchorder = "[Language:FastTradePanelViewModel_SecuBatchEntrust_batchorder]";
        public const string FastTradePanelViewModel_SecuBatchEntrust_Sumary = "[Language:FastTradePanelViewModel_SecuBatchEntrust_Sumary]";
        public const string FastTradePanelViewModel_Entrust_EntrustSuccess = "[Language:FastTradePanelViewModel_Entrust_EntrustSuccess]";
    }
}
