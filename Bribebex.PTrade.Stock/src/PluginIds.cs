// MEF contracts of the consult-trade screen's panels: each names the one export of that type and
// title; DelegateQueryPanel (可委数量查询) is the position list, whose rows give each holding's
// amount that an order may take (enable amount).
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock
{
    internal static class PluginIds
    {
        internal const string QuotePanel = "QuotationPanelViewModel";
        internal const string TradeBusinessQueryGroupPanel = Constant.MENU_VIEW_QUERYENTRUST;
        internal const string OrderQueryPanel = Constant.PLUGIN_QUERY_STOCK_ENTRUST;
        internal const string TradeQueryPanel = Constant.PLUGIN_QUERY_STOCK_DEAL;
        internal const string DelegateQueryPanel = "QueryStockPositionViewModel";
    }
}
