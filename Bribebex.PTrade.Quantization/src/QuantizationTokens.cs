// The quant server's department, template, module, product, theme and status ids, the message-box
// captions and list texts of 025's ZALBELIX, KSAI, strategy-mall and W-quant screens, which no file
// gives: opaque tokens made from their names (the quant server's stand-in keeps and answers what it
// is sent under them; no real server or reply value matches them). Keys into the program's own
// settings take their own names; contracts name the exports that hold them.
namespace Bribebex.PTrade.Quantization
{
    /// <summary>The system-config item of the strategy-mall type (the one StrategyMallMainViewModel reads).</summary>
    internal static class ConfigNames
    {
        public const string StrategyMallType = "StrategyMallType";
    }

    internal static class QuantizationModels
    {
        internal static class StrategyMallTypes
        {
            public const string PolicyMall = "{QuantizationModels.StrategyMallTypes:PolicyMall}";
        }

        /// <summary>The export of the strategy explanation dialog.</summary>
        public const string StrategyMallExplain = "StrategyMallExplainViewModel";
        public const string TradeStatus_Running = "{QuantizationModels:TradeStatus_Running}";
    }

    /// <summary>The platform organisation a W-quant trade template is made under.</summary>
    internal enum StockTradeOrg
    {
        Weizhong,
    }

    /// <summary>The W-quant trade template settings: its simulation type (a token).</summary>
    internal sealed class WQuantTradeTemplate
    {
        public static readonly WQuantTradeTemplate Instace = new WQuantTradeTemplate();

        public string QUABERIX_Quant_SimulationType { get; } = "{WQuantTradeTemplate:QUABERIX_Quant_SimulationType}";
    }

    /// <summary>The module of the strategy parameter check pack the back test creates.</summary>
    internal static class Guids
    {
        public const string TRADE_STRATEGY_CHECK_PARAMS = "{Guids:TRADE_STRATEGY_CHECK_PARAMS}";
    }

    /// <summary>The quantization types whose names the block screen compares.</summary>
    internal static class QuantizationName
    {
        internal enum QuantizationType
        {
            MultistrategyComprehensiveGame,
        }
    }

    /// <summary>The types a strategy-pool message names (its pool: AI or quant strategies).</summary>
    internal static class ZALBELIXIndexPoolType
    {
        public const string AIStrategy = "{ZALBELIXIndexPoolType:AIStrategy}";
        public const string QuaStrategy = "{ZALBELIXIndexPoolType:QuaStrategy}";
    }

    /// <summary>The component kinds of a keyboard-wizard lookup (their union is the lookup's count).</summary>
    internal static class EComponentType
    {
        public const int Quote = 1;
        public const int BaseData = 2;
    }
}

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>Message-box captions of the KSAI main screen.</summary>
    internal static class Strings
    {
        public const string Error = "{Strings:Error}";
        public const string Information = "{Strings:Information}";
    }

    /// <summary>The codeless-query ids of the block screen's saved parameters.</summary>
    internal static class Config
    {
        public const string SQLApiId = "{Config:SQLApiId}";
        public const string CustomListSqlKey = "{Config:CustomListSqlKey}";
        public const string LowCodeDynamicParamKey = "{Config:LowCodeDynamicParamKey}";
    }

    /// <summary>The back-test, trade and stock-pool keys the history stock pool sends.</summary>
    internal static class ManageViewModel
    {
        public const string BackTestingKey = "{ManageViewModel:BackTestingKey}";
        public const string TradeKey = "{ManageViewModel:TradeKey}";
        public const string ImportStockPoolKey = "{ManageViewModel:ImportStockPoolKey}";
    }

    /// <summary>
    /// The W-quant stock filter's list texts, message ids, server config name and template titles,
    /// formats and paths (tokens), and the exports of its template and option-stock panels.
    /// </summary>
    internal static class Consts
    {
        public const string STR_PLUGIN_WQUANT_SELECT_TEMPLATE_EXPORT = "WQuantTemplateViewModel";
        public const string STR_PLUGIN_WQUANT_OPTIONSTOCK_EXPORT = "WQuantOptionStockViewModel";
        public const string STR_COMBOX_NO = "{Consts:STR_COMBOX_NO}";
        public const string STR_COMBOX_NO_SELECTED = "{Consts:STR_COMBOX_NO_SELECTED}";
        public const string STR_COMBOX_YES = "{Consts:STR_COMBOX_YES}";
        public const string STR_COMBOX_YES_KEY = "{Consts:STR_COMBOX_YES_KEY}";
        public const string STR_COMBOX_YES_VALUE = "{Consts:STR_COMBOX_YES_VALUE}";
        public const string STR_INFO = "{Consts:STR_INFO}";
        public const string STR_MSG_NEXT = "{Consts:STR_MSG_NEXT}";
        public const string STR_NO_SELECTED = "{Consts:STR_NO_SELECTED}";
        public const string STR_QUANT_CONFIG_NAME_FILTERSTOCK = "{Consts:STR_QUANT_CONFIG_NAME_FILTERSTOCK}";
        public const string STR_QUANT_MSGBOX_CONTENT_NEXT_MSG = "{Consts:STR_QUANT_MSGBOX_CONTENT_NEXT_MSG}";
        public const string STR_QUANT_MSGBOX_CONTENT_SAVE_ERROR = "{Consts:STR_QUANT_MSGBOX_CONTENT_SAVE_ERROR}";
        public const string STR_QUANT_MSG_ID_FILTERSTOCK = "{Consts:STR_QUANT_MSG_ID_FILTERSTOCK}";
        public const string STR_QUANT_MSG_TYPE_TAB_ITEM = "{Consts:STR_QUANT_MSG_TYPE_TAB_ITEM}";
        public const string STR_QUANT_TEMPLATE_QUOTATION_SOURCE = "{Consts:STR_QUANT_TEMPLATE_QUOTATION_SOURCE}";
        public const string STR_QUANT_TEMPLATE_SELECT_DATA_PATH = "{Consts:STR_QUANT_TEMPLATE_SELECT_DATA_PATH}";
        public const string STR_QUANT_TEMPLATE_SELECT_FILE_FORMAT = "{Consts:STR_QUANT_TEMPLATE_SELECT_FILE_FORMAT}";
        public const string STR_QUANT_TEMPLATE_SELECT_TITLE = "{Consts:STR_QUANT_TEMPLATE_SELECT_TITLE}";
        public const string STR_QUANT_TEMPLATE_SORT_DATA_PATH = "{Consts:STR_QUANT_TEMPLATE_SORT_DATA_PATH}";
        public const string STR_QUANT_TEMPLATE_SORT_FILE_FORMAT = "{Consts:STR_QUANT_TEMPLATE_SORT_FILE_FORMAT}";
        public const string STR_QUANT_TEMPLATE_SORT_TITLE = "{Consts:STR_QUANT_TEMPLATE_SORT_TITLE}";
    }

    /// <summary>The finance-analysis strategy screen's message-box caption (a token).</summary>
    internal static class ProductConst
    {
        public const string RELEASE_INFO = "{ProductConst:RELEASE_INFO}";
    }
}
