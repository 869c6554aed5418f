namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Setting keys that the trade data reads: the push sounds and the fund-hold calculation switches.
    /// </summary>
    internal static class ClientContext
    {
        public const string sl_wt_path1 = Constant.ENTRUST_PUSH_SOUND;
        public const string sl_cj_path1 = Constant.DEAL_PUSH_SOUND;
        public const string SysConfigHoldFundCalculateEnabled = "SystemSetting/HoldFundCalculateEnabled";
        public const string UserConfigHoldFundCalculateEnabled = "DefaultConfig/HoldFundCalculateEnabled";
    }
}
