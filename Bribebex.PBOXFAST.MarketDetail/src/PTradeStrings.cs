// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it
// but the order types' (ConfigType/ConfigKey.EntrustProp).
namespace Bribebex.PTrade
{
    /// <summary>
    /// Category key of the market-detail quote board's default column layout.
    /// </summary>
    internal static class PTradeStrings
    {
        internal const string MarketDetailCategoryQuote = "MarketDetailCategoryQuote";
    }
}

namespace Bribebex.PBOXFAST.MarketDetail
{
    /// <summary>
    /// Setting that names the login view the T-board opens when no options account is logged in.
    /// </summary>
    internal static class SettingKeys
    {
        internal const string App_Exp = "SettingKeys/App_Exp";
    }

    /// <summary>
    /// Category and item of the system settings that list the order types.
    /// </summary>
    internal static class ConfigType
    {
        internal const string EntrustProp = "ConfigType/EntrustProp";
    }

    internal static class ConfigKey
    {
        internal const string EntrustProp = "ConfigKey/EntrustProp";
    }

    /// <summary>
    /// Contract of the quote panel beside the options quick-trade dialog (the member's own name, under
    /// which 056's quote panel is exported).
    /// </summary>
    internal static class IPluginName
    {
        internal const string QuoteForOption = "QuoteForOption";
    }
}
