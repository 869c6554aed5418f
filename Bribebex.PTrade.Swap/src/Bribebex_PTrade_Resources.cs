namespace Bribebex.PTrade.Swap
{
    /// <summary>
    /// Texts of the swap queries' error messages ({0} the counter's error text).
    /// </summary>
    internal static class Bribebex_PTrade_Resources
    {
        public const string Account_Fund_Info = "查询资金信息失败：{0}";
        public const string Account_Fund_Info_Error = "查询失败";
        public const string SwapPosition_Info = "查询持仓信息失败：{0}";
    }
}
