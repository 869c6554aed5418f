// Inert tokens (named in the README): compare-only constants of tables that no file of the tree
// holds. Each value is an opaque token made from the member's own name (nothing guessed), so a
// comparison with a counter, quote or shortcut value never matches and the branch stays inert.
namespace Bribebex.PTrade.Stock
{
    /// <summary>Stock-type codes of the code lookup (inert tokens).</summary>
    internal static class RoutedStockType
    {
        internal const string JJ = "{RoutedStockType:JJ}";
    }

    /// <summary>Shortcut keys of the stock order screen (inert tokens).</summary>
    internal static class HotKeys
    {
        internal const string EntrustClear = "{HotKeys:EntrustClear}";
    }
}

namespace Bribebex.PTrade.Stock
{
    /// <summary>Market-code suffix of the HK futures quotes (inert token).</summary>
    internal static class MarketCode
    {
        internal const string HKFuture = "{MarketCode:HKFuture}";
    }

    /// <summary>Shortcut keys of the exercise screen (inert tokens).</summary>
    internal static class ShKeys
    {
        internal const string EXPORT = "{ShKeys:EXPORT}";
    }

    /// <summary>Stock-type and exchange-type arguments of the ETF order panel's minimum-step
    /// lookup in the trade parameters (inert tokens: no row matches them).</summary>
    internal static partial class SettingKeys
    {
        internal const string CONFIG_OTHER_FIELD_VALUE = "{SettingKeys:CONFIG_OTHER_FIELD_VALUE}";
    }

    internal static class FunctionKeys
    {
        internal const string FIELD_VALUE_MIN_TRADE_AMOUNT = "{FunctionKeys:FIELD_VALUE_MIN_TRADE_AMOUNT}";
    }

    /// <summary>Settle-type filters of the bond order panels (matched against the keys of the
    /// settle types in the system settings) and the bond trade type looked for in the code
    /// lookup's trade types (inert tokens).</summary>
    internal static class PArgus
    {
        internal const string BondSettleTypes = "{PArgus:BondSettleTypes}";
        internal const string BondBoundSettleTypes = "{PArgus:BondBoundSettleTypes}";
        internal const string BondTrade = "{PArgus:BondTrade}";
    }
}

namespace Bribebex.PTrade.Stock
{
    /// <summary>Purchased-function id that the consult-trade screen looks for in the licence's
    /// purchased list (inert token; the licence stand-in lists none).</summary>
    internal static class FunNanos
    {
        internal const string Ptrade_Stock_ConsultTrade = "{FunNanos:Ptrade_Stock_ConsultTrade}";
    }
}

namespace Bribebex.PTrade.Stock
{
    using System.ComponentModel;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using QUABERIX.Core;

    /// <summary>Order property of the position query's clearing sells and of the HK odd-lot rest,
    /// and the number format of its today's income (opaque tokens: no file gives them).</summary>
    internal static class Msg
    {
        internal const string SellGoSell = "{Msg:SellGoSell}";
        internal const string Format = "{Msg:Format}";
    }

    /// <summary>Stock type whose clearing sells split in other chunks (its description is an
    /// opaque token, so no position's stock type matches it).</summary>
    internal enum EnumStockType
    {
        [Description("{EnumStockType:Shgp}")]
        Shgp
    }

    internal static class EnumStockTypeExtensions
    {
        internal static string GetDesc(this EnumStockType value)
        {
            return value.EnumToDesc();
        }
    }

    /// <summary>Order properties of the SZ bond-repo panel and of the SH-LOF panel's modes
    /// (opaque tokens: no file shows which code is which).</summary>
    internal static class EntrustPropEnum
    {
        internal const string ed = "{EntrustPropEnum:ed}";
    }

    internal static class TradeEntrustType
    {
        internal const string OPEN_FUND_PURCHASE = "{TradeEntrustType:OPEN_FUND_PURCHASE}";
        internal const string OPEN_FUND_SUBSCRIBE = "{TradeEntrustType:OPEN_FUND_SUBSCRIBE}";
        internal const string OPEN_FUND_REDEMPTION = "{TradeEntrustType:OPEN_FUND_REDEMPTION}";
        internal const string LOF_REDEMPTION_CASH = "{TradeEntrustType:LOF_REDEMPTION_CASH}";
    }

    /// <summary>Order codes of the REITs panel's two modes (opaque tokens made from the mode's
    /// name: no file gives them).</summary>
    internal static class EntrustModeTypeNames
    {
        internal static string GetTypeName(this EntrustMode self, EntrustMode mode)
        {
            return "{EntrustMode:" + mode + "}";
        }
    }

    /// <summary>Group of the bond inquiry screen (001's bond inquiry trade group) and the
    /// contracts of its tabs: the one query-group export, and the best-price quote list (最优价格行情):
    /// the bid reply screen's list of the counterparties' best prices (BondBidCbpPriceHqQry).</summary>
    internal enum EntrustKind
    {
        QueryBondInquiry = Constant.GROUP_BOND_INQUIRY_TRADE
    }

    internal static class PreFixPluginName
    {
        internal const string BondEntrust = Constant.MENU_VIEW_QUERYENTRUST;
        internal const string BondOffer = "BondBidReplyEntrustViewModel";
    }

    /// <summary>Keys and codes of the new-share subscription: its one-key switch is the setting
    /// 018's multi-account new-share screen reads for the same switch, its third-board channel
    /// switch an own-name key; the new-bond sub-stock type is the one the new-share popup, which
    /// extends this screen, sends for the same query ("B"); the kind compared with the one-key button's
    /// parameter and the third-board statuses are opaque tokens.</summary>
    internal static class Combination
    {
        internal const string BZ_CHANNC = "BZ_CHANNC";
        internal const string OneKeyNewStock = Constant.DEFAULT_CONFIG_IS_ENABLE_ONEKEY_NEWSTOCK;
    }

    internal static class UIConstant
    {
        internal const string NewStock = "{UIConstant:NewStock}";
        internal const string NewBond = "B";
        internal const string NewThirdSubscribe = "{UIConstant:NewThirdSubscribe}";
        internal const string NewInquireThirdSubscribe = "{UIConstant:NewInquireThirdSubscribe}";
    }

    /// <summary>Order-property filters of the fund, ETF, REITs and LOF queries (opaque tokens;
    /// those used as format strings are bracketed, so that they format as themselves; the enums
    /// that are sent as numbers or characters keep their implicit values).</summary>
    internal enum DealEntrustProp
    {
        [Description("[DealEntrustProp:DealEntrustPropUnDeal]")]
        DealEntrustPropUnDeal
    }

    internal static class ETFConfig
    {
        internal const string ENEntrustPropStockOnly = "{ETFConfig:ENEntrustPropStockOnly}";
        internal const string EnEntrustProp_ETF = "{ETFConfig:EnEntrustProp_ETF}";
        internal const string EnEntrustProp_ETFA = "{ETFConfig:EnEntrustProp_ETFA}";
        internal const string EnEntrustProp_ETFC = "{ETFConfig:EnEntrustProp_ETFC}";
    }

    internal enum EntrustProp
    {
        MarginFund,
        IPO,
        APO
    }

    internal static class EntrustPropType
    {
        internal const string GN = "{EntrustPropType:GN}";
        internal const string GA = "{EntrustPropType:GA}";
    }

    internal static class Dict
    {
        internal static class EnentrustProp
        {
            internal const string InitialPublicOffering = "{Dict:EnentrustProp.InitialPublicOffering}";
        }
    }

    internal static class StrName
    {
        internal const string ARBG = "[StrName:ARBG]";
        internal const string ARIG = "[StrName:ARIG]";
        internal const string ARHG = "[StrName:ARHG]";
        internal const string ARKG = "[StrName:ARKG]";
    }
}
