// Tokens of the algo and quick-order screens (named in the README): values that no file of the tree
// gives. Each string is an opaque token made from the member's own name, each number one that no counter
// sends, so a comparison with a counter or configuration value never matches; where another file gives
// the value, the comment names it.
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>Fields of the algo scheme pushes that AlgoDataCenter.SchemeDataPushEvent reads (tokens: a push
    /// carries none of them, so every scheme push is taken as a scheme row, never as an instruction row).</summary>
    internal static class FieldDefine
    {
        internal const string mcode = "{FieldDefine:mcode}";
        internal const string WTFS = "{FieldDefine:WTFS}";
        internal const string market = "{FieldDefine:market}";
    }

    /// <summary>Algo strategy class of the day-trade strategies, compared with the counter's strategy class
    /// (compared only, like LeafGroup's negative ids: it matches no class the counter sends).</summary>
    public enum TcaStrategyClass
    {
        DayTrade = -1
    }

    /// <summary>Directions of a scheme's instructions.</summary>
    internal static class QuoteConstants
    {
        /// <summary>The sell leg: 064's EntrustBs.Sell, as AlgoBarT0EntrustViewModel compares the same rows.</summary>
        internal static readonly string EntrustDirection_Sell = Bribebex.TradeApi.EntrustBs.Sell.ToString();
        /// <summary>The buy leg: 064's EntrustBs.Buy.</summary>
        internal static readonly string EntrustDirection_Buy = Bribebex.TradeApi.EntrustBs.Buy.ToString();
    }

    /// <summary>System-config items the algo scheme order screen reads (own-name keys; the shipped settings hold
    /// them empty, read as false).</summary>
    internal static class SystemConfigKeys
    {
        internal const string IsCalculatePositionRatio = "SystemConfigKeys/IsCalculatePositionRatio";
        internal const string AlgoJinNAStrategy = "SystemConfigKeys/AlgoJinNAStrategy";
    }

    /// <summary>Values the algo scheme order screen compares.</summary>
    internal static class Dictionarys
    {
        /// <summary>Algo type of the JinNA strategies in the algo strategy list (token: no entry has it).</summary>
        internal const string StrategyAlogType_JinNA = "{Dictionarys:StrategyAlogType_JinNA}";
        /// <summary>Ended scheme and instruction statuses, as AlgoBarT0EntrustViewModel counts them.</summary>
        internal static readonly char[] AlgoSchemeOrderStatus_EndStatuss = { '3', '4', '5' };
        /// <summary>The RMB money type, as 001's SecuTradeData picks the capital row by.</summary>
        internal const string MoneyType_RMB = "0";
    }

    /// <summary>Code filters of the quote keyboard wizard (tokens: they name no market of the keyboard's list).</summary>
    internal static class CodeEditFilterType
    {
        internal const string SH = "{CodeEditFilterType:SH}";
        internal const string SZ = "{CodeEditFilterType:SZ}";
        internal const string All = "{CodeEditFilterType:All}";
    }

    /// <summary>Exchange types of the algo basket's stock rows: SH and SZ are 064's ExchangeType.Sse and Szse; BJ and
    /// ZZHY are tokens (no file gives them: a BJ row is padded as an SH one, and a stock of another venue gets a type
    /// that matches no market).</summary>
    internal static class StockExchangeType
    {
        internal const string SH = Bribebex.TradeApi.ExchangeType.Sse;
        internal const string SZ = Bribebex.TradeApi.ExchangeType.Szse;
        internal const string BJ = "{StockExchangeType:BJ}";
        internal const string ZZHY = "{StockExchangeType:ZZHY}";
    }

    /// <summary>Order property of the auto reverse-repo service's confirm query (token).</summary>
    internal static class EntrustCode
    {
        internal const string SELL = "{EntrustCode:SELL}";
    }

    /// <summary>Order property of the special grid's margin orders, withdrawals and margin checks (token).</summary>
    internal static class MarketCodeConstant
    {
        internal static class StockType
        {
            internal const string SELF = "{MarketCodeConstant.StockType:SELF}";
        }
    }

    /// <summary>Values the integrated algo order form (AlgoEntrustIntegrationViewModel) compares and sends.</summary>
    internal static class AlgoFormCodingContMark
    {
        /// <summary>064's ExchangeType.Sse and Szse.</summary>
        internal const string ExchangeTypeSH = Bribebex.TradeApi.ExchangeType.Sse;
        internal const string ExchangeTypeSZ = Bribebex.TradeApi.ExchangeType.Szse;
        internal const string CodeFilterTypeSH = CodeEditFilterType.SH;
        internal const string CodeFilterTypeSZ = CodeEditFilterType.SZ;
        internal const string CodeFilterTypeAll = CodeEditFilterType.All;
        /// <summary>What stands for a line break in the base64 parameters (token).</summary>
        internal const string AlgoBase64EncodeSymbol = "{AlgoFormCodingContMark:AlgoBase64EncodeSymbol}";
    }

    /// <summary>The algo web form's query string (tokens: the format names none of its four values, so the page gets
    /// the token itself as its parameters).</summary>
    internal static class AlgoParamConst
    {
        internal const string ALGO_FORM_URL_PARAM = "{AlgoParamConst:ALGO_FORM_URL_PARAM}";
        internal const string ALGO_FORM_URL_CONCAT = "{AlgoParamConst:ALGO_FORM_URL_CONCAT}";
    }

    /// <summary>Settings keys and token-request names of the enhanced web page (own names; the shipped settings hold
    /// none of the keys, so its addresses, secret and client number are empty).</summary>
    internal static class Constant2
    {
        internal const string EnhanceBrowserBaseUrl = "Constant2/EnhanceBrowserBaseUrl";
        internal const string EnhanceBrowserAccessTokenUrl = "Constant2/EnhanceBrowserAccessTokenUrl";
        internal const string EnhanceBrowserAppSecret = "Constant2/EnhanceBrowserAppSecret";
        internal const string EnhanceBrowserClientNo = "Constant2/EnhanceBrowserClientNo";
        /// <summary>The JSON the token request posts.</summary>
        internal const string JsonContentType = "application/json";
        internal const string LoginNo = "LoginNo";
        internal const string SafetyType = "SafetyType";
        internal const string ClientNo = "ClientNo";
        internal const string ServiceQueryDate = "ServiceQueryDate";
        internal const string UserCardScene = "UserCardScene";
        internal const string ClientId = "ClientId";
        internal const string FundAccount = "FundAccount";
        internal const string ClientType = "ClientType";
        internal const string Password = "Password";
    }

    /// <summary>Attribute of the enhanced web page's address settings (own name).</summary>
    internal static class ConstantItemAttr
    {
        internal const string Value = "ConstantItemAttr/Value";
    }

    /// <summary>Contracts of the multi-account vote screen's query tabs: the multi-account vote queries' exports.</summary>
    internal static class ProductCatalog
    {
        internal const string StockQueryDomainSHEntrust = "MulQuerySHVoteEntrustViewModel";
        internal const string StockQueryDomainSZEntrust = "MulQuerySZVoteEntrustViewModel";
        internal const string StockQueryDomainVoteResult = "MulOnlineVoteResultViewModel";
        internal const string StockQueryDomainHisVoteResult = "MulOnlineHisVoteResultViewModel";
    }

    /// <summary>Values of the convertible T+0 arbitrage screen.</summary>
    internal static class ConstHelper
    {
        /// <summary>Its order service's and dynamic premium rate's key (own name).</summary>
        internal const string PLUGIN_ENTRUST_NODE_CONVERTIBLE = "PLUGIN_ENTRUST_NODE_CONVERTIBLE";
        /// <summary>Stock type of the convertible bonds (token: the T2 stand-in's data file gives its convertible bonds this type,
        /// which their code check and deal returns carry; no trade-parameter row matches it).</summary>
        internal const string STOCK_TYPE_B = "{ConstHelper:STOCK_TYPE_B}";
        /// <summary>064's ExchangeType.Sse.</summary>
        internal const string EXCHANGE_TYPE_SH = Bribebex.TradeApi.ExchangeType.Sse;
        /// <summary>Order property of its conversion order (token: the T2 stand-in's data file books a sell of a bond under it as a conversion).</summary>
        internal const string ENTRUST_PROP_HZRQHGXJHG = "{ConstHelper:ENTRUST_PROP_HZRQHGXJHG}";
    }

    /// <summary>Stock types the multi-account order screen compares (tokens: no stock of the quote takes them, so its
    /// fund, bond and exchange branches never run).</summary>
    internal static class StockTypeConstants
    {
        internal const string SecurityType_Fund = "{StockTypeConstants:SecurityType_Fund}";
        internal const string SecurityType_Bond = "{StockTypeConstants:SecurityType_Bond}";
        internal const string SecurityType_Exchange = "{StockTypeConstants:SecurityType_Exchange}";
        internal const string SecurityType_Convertible = "{StockTypeConstants:SecurityType_Convertible}";
    }

    /// <summary>Order properties of the multi-account order screen.</summary>
    internal static class EntrustPropConstants
    {
        /// <summary>The limit order: 001's "0" (Constant.DICT_ENTRUST_PROP_0).</summary>
        internal const string JYJYS0Buy = Bribebex.PBOXFAST.Infrastructure.Constant.DICT_ENTRUST_PROP_0;
        /// <summary>The market orders: 001's one market property "U" (Constant.MARKET_ENTRUST_PROP).</summary>
        internal const string MarketEntrustPropList = Bribebex.PBOXFAST.Infrastructure.Constant.MARKET_ENTRUST_PROP;
        /// <summary>Lists of the bond, fund, Shenzhen and new-share properties (tokens).</summary>
        internal const string BondOrInterbankEntrustProp = "{EntrustPropConstants:BondOrInterbankEntrustProp}";
        internal const string SJD3FundEntrustPropList = "{EntrustPropConstants:SJD3FundEntrustPropList}";
        internal const string SJD3ShenSequenceTypeList = "{EntrustPropConstants:SJD3ShenSequenceTypeList}";
        internal const string SJD3XinGuFenXingList = "{EntrustPropConstants:SJD3XinGuFenXingList}";
    }

    /// <summary>Settings the multi-account order screen reads: those 028's order panels read under the same meaning, the
    /// rest own names (read as absent).</summary>
    internal static class SettingKeyConstants
    {
        internal const string TradeConfirm = Bribebex.PBOXFAST.Infrastructure.Constant.IS_ENTRUST_CONFIRM;
        internal const string SecuEntrustSplitNumKey = Bribebex.PBOXFAST.Infrastructure.Constant.SPLIT_TOP_LIMIT;
        internal const string BuyEntrustPriceSetting = Bribebex.PBOXFAST.Infrastructure.Constant.DEFAULT_BUY_PRICE;
        internal const string SellEntrustPriceSetting = Bribebex.PBOXFAST.Infrastructure.Constant.DEFAULT_SELL_PRICE;
        internal const string ClearEntrustPriceAfterEntrust = Bribebex.PBOXFAST.Infrastructure.Constant.IS_CLEAR_STOCK_INFO;
        internal const string ClearEntrustCapitalAfterEntrust = "SettingKeyConstants/ClearEntrustCapitalAfterEntrust";
        internal const string UpdateEntrustPriceFromMarketQuote = "SettingKeyConstants/UpdateEntrustPriceFromMarketQuote";
        internal const string MarketQuotePriceSetting = "SettingKeyConstants/MarketQuotePriceSetting";
        internal const string EnableEntrustPriceCheck = "SettingKeyConstants/EnableEntrustPriceCheck";
        internal const string BuyChangePriceSetting = "SettingKeyConstants/BuyChangePriceSetting";
        internal const string SellChangePriceSetting = "SettingKeyConstants/SellChangePriceSetting";
        internal const string MaxVolumeLimitSetting = "SettingKeyConstants/MaxVolumeLimitSetting";
        internal const string MultipleAccountConfig = "SettingKeyConstants/MultipleAccountConfig";
        internal const string SJD3XinGuShanFenXing = "SettingKeyConstants/SJD3XinGuShanFenXing";
    }

    /// <summary>The entrust-property dictionary, where 028's order panels read it (TradeConst).</summary>
    internal static class ConfigConstants
    {
        internal const string PO = TradeConst.CATEGORY_TRADE;
        internal const string EntrustProp = TradeConst.ITEM_ENTRUST_PROPS;
    }
}
