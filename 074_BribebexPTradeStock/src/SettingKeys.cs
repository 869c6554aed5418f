// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
namespace Bribebex.PTrade.Stock
{
    /// <summary>Setting of the new-stock query: whether in-transit projects are shown.</summary>
    internal static class ConfigCt
    {
        internal const string ShowInTransitProject = "ConfigCt/ShowInTransitProject";
    }

    /// <summary>Settings of the ETF order panel: the node types allowed on-exchange subscription, and the trade-parameter row of its minimum step.</summary>
    internal static class SettingKeys
    {
        internal const string REDEEMORSUBSCRIBE_SECU_NODES_NO = "SettingKeys/REDEEMORSUBSCRIBE_SECU_NODES_NO";

        internal const string CONFIG_OTHER_FIELD_VALUE = "SettingKeys/CONFIG_OTHER_FIELD_VALUE";
    }

    /// <summary>Trade-parameter row of the ETF order panel's minimum step.</summary>
    internal static class FunctionKeys
    {
        internal const string FIELD_VALUE_MIN_TRADE_AMOUNT = "FunctionKeys/FIELD_VALUE_MIN_TRADE_AMOUNT";
    }
}
