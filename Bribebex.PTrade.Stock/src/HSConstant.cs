// MEF contract of the reverse-repo screen's quote list: it names the one export that holds that list.
namespace Bribebex.PTrade.Stock
{
    /// <summary>Contract of the reverse-repo quote list that the reverse-repo order screen shows
    /// beside its panels (074's QueryReverseRepoViewModel export).</summary>
    internal static class HSConstant
    {
        internal const string Menu_HSGGQYWT = "QueryReverseRepoViewModel";
    }
}
