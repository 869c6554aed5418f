// Stand-in for the caption table that the OTC swap deal dialog reads and no file of the tree holds: each
// value is an opaque token made from its own name, the same each time, as the hidden-string stand-ins give;
// nothing is guessed.
namespace Bribebex.PTrade.OTCSwap
{
    internal static class QueryPluginTitle
    {
        internal const string PJCCL = "QueryPluginTitle.PJCCL";
        internal const string XJYZB = "QueryPluginTitle.XJYZB";
        internal const string HZCJCCL = "QueryPluginTitle.HZCJCCL";
        internal const string HSLFSCXZXX = "QueryPluginTitle.HSLFSCXZXX";
    }
}
