// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
namespace Bribebex.PBOXFAST.StrategyMonitor
{
    /// <summary>
    /// Attributes of the saved credit auto-login item (UserConfig).
    /// </summary>
    internal static class ConstantA
    {
        internal const string ATTR_CRE_ACCOUNT = "ATTR_CRE_ACCOUNT";
        internal const string ATTR_CRE_PASSWORD = "ATTR_CRE_PASSWORD";
    }

    /// <summary>
    /// Category and items of the system settings that list the order types and the HK buy price
    /// levels.
    /// </summary>
    internal static class SystemConfigNames
    {
        internal const string System = "SystemConfigNames/System";
    }

    internal static class SystemConfigKeys
    {
        internal const string Sys_EntrustProp = "SystemConfigKeys/Sys_EntrustProp";
        internal const string Sys_HKBuyMaxGear = "SystemConfigKeys/Sys_HKBuyMaxGear";
    }
}
