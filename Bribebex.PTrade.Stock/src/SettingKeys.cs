// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it
// (except ConfigCt's, shipped as "0").
namespace Bribebex.PTrade.Stock
{
    /// <summary>Setting of the new-stock query: whether in-transit projects are shown (021
    /// server.registry ships it as "0", off, so the query's constructor has a value to read).</summary>
    internal static class ConfigCt
    {
        internal const string ShowInTransitProject = "ConfigCt/ShowInTransitProject";
    }

    /// <summary>Setting of the ETF order panel: the node types allowed on-exchange subscription.</summary>
    internal static partial class SettingKeys
    {
        internal const string REDEEMORSUBSCRIBE_SECU_NODES_NO = "SettingKeys/REDEEMORSUBSCRIBE_SECU_NODES_NO";
    }

    /// <summary>Module and item of the system settings that list the bond order panels' settle types.</summary>
    internal static class PConfigNodePath
    {
        internal const string BourseInfo = "PConfigNodePath/BourseInfo";
        internal const string SettleType = "PConfigNodePath/SettleType";
    }
}
