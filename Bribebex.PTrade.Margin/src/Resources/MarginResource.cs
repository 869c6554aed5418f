// The part's margin resource strings: only the entries that the view models read.
namespace PTrade.Margin.Resources
{
    internal static class MarginResource
    {
        internal static string QueryError => "查询失败";
    }
}
