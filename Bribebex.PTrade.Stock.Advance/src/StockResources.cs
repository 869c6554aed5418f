namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class StockResources
    {
        internal static string TORREBEX_RPC_ID_84 => "[StockResources:TORREBEX_RPC_ID_84]";
        internal static string TORREBEX_WPF_Trader_ID_7 => "[StockResources:TORREBEX_WPF_Trader_ID_7]";
        internal static string TORREBEX_WPF_Trader_ID_15 => "[StockResources:TORREBEX_WPF_Trader_ID_15]";
        internal static string TORREBEX_WPF_Trader_ID_27 => "[StockResources:TORREBEX_WPF_Trader_ID_27]";
        internal static string TORREBEX_WPF_Trader_ID_34 => "[StockResources:TORREBEX_WPF_Trader_ID_34]";
    }
}
