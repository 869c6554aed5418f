// Values of the resale, repay-belt, margin position and urgent-trade screens that no file gives:
// codes sent to the counter or compared with its replies are opaque tokens made from their names;
// keys into the program's own settings and contract names of exports are their own names (the
// shipped settings hold nothing under them); the others point at the one value that stands for
// them elsewhere, each named in a comment.
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Margin
{
    /// <summary>Order property of the resale panel's financing orders (token).</summary>
    internal static class FinancingFlag
    {
        internal const string EntrustFlagRZ = "{FinancingFlag:EntrustFlagRZ}";
    }

    /// <summary>Order properties of the resale screen's order and deal filters (tokens).</summary>
    internal static class EntrustAttribute
    {
        internal const string MarginSell = "{EntrustAttribute:MarginSell}";
        internal const string MarginSellCredit = "{EntrustAttribute:MarginSellCredit}";
    }

    /// <summary>Group of the resale screen: 001's margin resale trade group.</summary>
    internal enum TradeApiType
    {
        MarginofSell = Constant.GROUP_MARGIN_RESALE_TRADE
    }

    /// <summary>Contracts of the resale screen's panels: the one quote-panel export (as 033's
    /// other order screens ask for it), the one query-group export, 033's margin order and deal
    /// queries; its scene type is an own-name key.</summary>
    internal static class MediaGroupIds
    {
        internal const string MARGINSERVICE_ID = "StockMarketViewModel";
        internal const string PROPERTY_MENU = "PROPERTY_MENU";
        internal const string MARGIN_QUERYGROUP_ID = Constant.MENU_VIEW_QUERYENTRUST;
        internal const string MARGINHOLD_ENTRUST_ID = "QueryMarginEntrustViewModel";
        internal const string MARGINDEAL_ID = "QueryMarginDealViewModel";
    }

    /// <summary>Settings keys of the margin position query's clearing (own names).</summary>
    internal static class PtradeSettingNames
    {
        internal const string FORCE_REGISTE_SURE_FLAG = "FORCE_REGISTE_SURE_FLAG";
        internal const string MarginClearPosition = "MarginClearPosition";
        internal const string MARGIN_GUZE_DYNAMIC_HANDICAP = "MARGIN_GUZE_DYNAMIC_HANDICAP";
        internal const string MARGIN_FIXED_MONEY_AMOUNT = "MARGIN_FIXED_MONEY_AMOUNT";
        internal const string MARGIN_BUY_PROPORTION_NUM = "MARGIN_BUY_PROPORTION_NUM";
        internal const string MARGIN_BUY_PROPORTION_TYPE = "MARGIN_BUY_PROPORTION_TYPE";
    }

    internal static class MarginSettingNames
    {
        internal const string MACAU_CANCEL_AVAILABLE_SELL_LINK = "MACAU_CANCEL_AVAILABLE_SELL_LINK";
    }

    /// <summary>Stock type whose clearing sells split in other chunks, and the order property of
    /// the clearing sells (tokens).</summary>
    internal static class StockTypes
    {
        internal const string AShare = "{StockTypes:AShare}";
    }

    internal static class Keys
    {
        internal const string ENTRUST_PROP_MARGIN_SPECIAL = "{Keys:ENTRUST_PROP_MARGIN_SPECIAL}";
    }

    /// <summary>Order properties of the repay-belt modes, and the contract status its contract
    /// list filters by (tokens).</summary>
    internal static class EntrustPropType
    {
        internal const string AUTHORITY = "{EntrustPropType:AUTHORITY}";
        internal const string CASH_RETURN = "{EntrustPropType:CASH_RETURN}";
        internal const string STOCK_RETURN = "{EntrustPropType:STOCK_RETURN}";
    }

    internal static class EntrustStatus
    {
        internal const string PartCompact = "{EntrustStatus:PartCompact}";
    }

    /// <summary>The repay-belt screen's scene type and its broker-administrator check: an
    /// own-name key, a settings key of its own name and a compare-only token.</summary>
    internal static class StaticParam
    {
        internal const string ENTRUSTPANEL = "ENTRUSTPANEL";
        internal const string EMPLOYEE_ID = "EMPLOYEE_ID";
        internal const string ADMIN = "{StaticParam:ADMIN}";
    }

    /// <summary>Shortcut keys of the urgent-trade screen (own names: no shipped shortcut setting
    /// names them).</summary>
    internal static class ShortcutKey
    {
        internal static class Keys
        {
            internal const string KeyF5 = "KeyF5";

            internal static class Query
            {
                internal const string End = "Query.End", Refresh = "Query.Refresh", Revoke = "Query.Revoke",
                    RevokeBuy = "Query.RevokeBuy", RevokeSell = "Query.RevokeSell", RevokeAll = "Query.RevokeAll",
                    Export = "Query.Export", Detail = "Query.Detail";
            }

            internal static class Tabs
            {
                internal const string TradeEntrust = "Tabs.TradeEntrust", TradeDeal = "Tabs.TradeDeal",
                    TradePosition = "Tabs.TradePosition", TradeCapital = "Tabs.TradeCapital";
            }
        }
    }
}
