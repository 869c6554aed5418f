// MEF contracts of the consult-trade screen's panels: each names the one export of that type and
// title; DelegateQueryPanel (可委数量查询) has no export, so it takes its own name.
namespace Bribebex.PTrade.Stock
{
    internal static class PluginIds
    {
        internal const string QuotePanel = "QuotationPanelViewModel";
        internal const string TradeBusinessQueryGroupPanel = "QueryGroupPanel";
        internal const string OrderQueryPanel = "QueryStockEntrustViewModel";
        internal const string TradeQueryPanel = "QueryStockDealViewModel";
        internal const string DelegateQueryPanel = "DelegateQueryPanel";
    }
}
