namespace Bribebex.TradeApi
{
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
