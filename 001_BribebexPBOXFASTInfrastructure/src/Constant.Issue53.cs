namespace Bribebex.PBOXFAST.Infrastructure
{
    public static partial class Constant
    {
        /// <summary>Keys of the settings and system-config items that 018's new ETF trend order model reads (own names: nothing
        /// is shipped under them, so each read gives its default).</summary>
        public const string ETFTrend_LimitPrice_Check_Enable = "ETFTrend_LimitPrice_Check_Enable";
        public const string ETFTrend_LimitPrice_Buy = "ETFTrend_LimitPrice_Buy";
        public const string ETFTrend_LimitPrice_Sell = "ETFTrend_LimitPrice_Sell";
        public const string ETFTrend_LimitAmount_Check_Enable = "ETFTrend_LimitAmount_Check_Enable";
        public const string ETFTrend_LimitAmount = "ETFTrend_LimitAmount";
        public const string ETFTrend_EntrustConfirmed = "ETFTrend_EntrustConfirmed";
        public const string ETFTrend_NotifyEntrustSucceeded = "ETFTrend_NotifyEntrustSucceeded";
        public const string ETFTrend_AddOptionalStock = "ETFTrend_AddOptionalStock";
        public const string ETFTrend_EntrustSucceededSound = "ETFTrend_EntrustSucceededSound";
        public const string ETFTrend_EntrustFailedSound = "ETFTrend_EntrustFailedSound";
        public const string ETFTrend_AutoClearInput = "ETFTrend_AutoClearInput";
        public const string ETFTrend_AutoClearInstrumentId = "ETFTrend_AutoClearInstrumentId";
        public const string ETFTrend_SplitType = "ETFTrend_SplitType";
        public const string SystemSetting_UseCustomHandicap = "SystemSetting_UseCustomHandicap";
        public const string TradeNew_LightningBar_BuyDefault = "TradeNew_LightningBar_BuyDefault";
        public const string TradeNew_LightningBar_BuyPrice = "TradeNew_LightningBar_BuyPrice";
        public const string TradeNew_LightningBar_BuySetAmount = "TradeNew_LightningBar_BuySetAmount";
        public const string TradeNew_LightningBar_BuySetBalance = "TradeNew_LightningBar_BuySetBalance";
        public const string TradeNew_LightningBar_BuySetRatio = "TradeNew_LightningBar_BuySetRatio";
        public const string TradeNew_LightningBar_CustomDefault = "TradeNew_LightningBar_CustomDefault";
        public const string TradeNew_LightningBar_CustomPrice = "TradeNew_LightningBar_CustomPrice";
        public const string TradeNew_LightningBar_CustomSetAmount = "TradeNew_LightningBar_CustomSetAmount";
        public const string TradeNew_LightningBar_CustomSetBalance = "TradeNew_LightningBar_CustomSetBalance";
        public const string TradeNew_LightningBar_CustomSetRatio = "TradeNew_LightningBar_CustomSetRatio";
        public const string TradeNew_LightningBar_SellDefault = "TradeNew_LightningBar_SellDefault";
        public const string TradeNew_LightningBar_SellPrice = "TradeNew_LightningBar_SellPrice";
        public const string TradeNew_LightningBar_SellSetAmount = "TradeNew_LightningBar_SellSetAmount";
        public const string TradeNew_LightningBar_SellSetBalance = "TradeNew_LightningBar_SellSetBalance";
        public const string TradeNew_LightningBar_SellSetRatio = "TradeNew_LightningBar_SellSetRatio";
        public const string Trade_AppropriateRequestCheck_Enable = "Trade_AppropriateRequestCheck_Enable";
        public const string Trade_SecuEvaluationCheck_Enable = "Trade_SecuEvaluationCheck_Enable";
        public const string SystemConfig_Stock = "SystemConfig_Stock";
        public const string SystemConfigT2_Item_StockPriceProp = "SystemConfigT2_Item_StockPriceProp";

        /// <summary>Stock-type codes, order properties, property lists, exchange and status codes that 018's new ETF trend
        /// order model sends or compares (compare-only tokens made from their names: no file gives the counter's codes).</summary>
        public const string Entrust_Status_Success = "Entrust_Status_Success";
        public const string Entrust_Status_Failure = "Entrust_Status_Failure";
        public const string SMCode_A_INDEX = "SMCode_A_INDEX";
        public const string SMCode_A_SECU = "SMCode_A_SECU";
        public const string SMCode_B_SECU = "SMCode_B_SECU";
        public const string SMCode_ETF_PRIME = "SMCode_ETF_PRIME";
        public const string SMCode_ETF_REGISTER = "SMCode_ETF_REGISTER";
        public const string SMCode_ETF_SECU = "SMCode_ETF_SECU";
        public const string SMCode_FUND_PRIME = "SMCode_FUND_PRIME";
        public const string SMCode_FUND_SECU = "SMCode_FUND_SECU";
        public const string SMCode_INDEX_SECU = "SMCode_INDEX_SECU";
        public const string SMCode_OTCFND_PRIME = "SMCode_OTCFND_PRIME";
        public const string SMCode_OTCFND_SECU = "SMCode_OTCFND_SECU";
        public const string SMCode_SECU_REGISTER = "SMCode_SECU_REGISTER";
        public const string SMCode_STOCKOTHER_SECU = "SMCode_STOCKOTHER_SECU";
        public const string StockPriceProp_AtPrice = "StockPriceProp_AtPrice";
        public const string StockPriceProp_BestPrice_5 = "StockPriceProp_BestPrice_5";
        public const string StockPriceProp_FixedPrice = "StockPriceProp_FixedPrice";
        public const string StockPriceProp_Limit = "StockPriceProp_Limit";
        public const string STAR_StockPriceProp_Filter = "STAR_StockPriceProp_Filter";
        public const string Trade_SH_StockPriceProp_Filter = "Trade_SH_StockPriceProp_Filter";
        public const string Trade_Registration_ProperyStr = "Trade_Registration_ProperyStr";
        public const string Trade_SecuRegistration_ProperyStr = "Trade_SecuRegistration_ProperyStr";
        public const string Trade_Registration_LimitPrice = "Trade_Registration_LimitPrice";
        public const string Trade_ExchangeType_SH_KC = "Trade_ExchangeType_SH_KC";
        public const string StockType_StocketBasedSecurities = "StockType_StocketBasedSecurities";
    
        /// <summary>Order statuses the ETF trend's cancellable-order filter keeps (opaque tokens: private-use characters
        /// that no counter sends, so the filter keeps no order).</summary>
        public const char ENTRUST_STATUS_APPROVED = '\uE001';
        public const char ENTRUST_STATUS_SENDING = '\uE002';
        public const char ENTRUST_STATUS_SENT = '\uE003';

        /// <summary>Trade types and steps the ETF trend's process updates compare, and its quote-panel contract and
        /// tool-menu module (compare-only and own-name keys: no file gives the values).</summary>
        public const string TRADE_TYPE_SUB = "TRADE_TYPE_SUB";
        public const string TRADE_TYPE_PUR = "TRADE_TYPE_PUR";
        public const string TRADE_TYPE_RED = "TRADE_TYPE_RED";
        public const string TRADE_TYPE_RED_QXTHSX = "TRADE_TYPE_RED_QXTHSX";
        public const string TRADE_TYPE_STD = "TRADE_TYPE_STD";
        public const string TRADE_TYPE_STD_QXTHSX = "TRADE_TYPE_STD_QXTHSX";
        public const string TRADE_TYPE_SUB_RED = "TRADE_TYPE_SUB_RED";
        public const string TRADE_TYPE_RED_STD = "TRADE_TYPE_RED_STD";
        public const string TRADE_TYPE_SUB_RED_EXTRA = "TRADE_TYPE_SUB_RED_EXTRA";
        public const string TRADE_TYPE_RED_SUB_EXTRA = "TRADE_TYPE_RED_SUB_EXTRA";
        public const string STATUS_SUB = "STATUS_SUB";
        public const string STATUS_SUB_EXTRA = "STATUS_SUB_EXTRA";
        public const string STATUS_RED = "STATUS_RED";
        public const string STATUS_RED_EXTRA = "STATUS_RED_EXTRA";
        // The main tab that the ETF trend screen takes its quote panel from: 056's quote panel export.
        public const string MAINTAB_QUOTATION = "QuotationPanelViewModel";
        public const string MAINTAB_TOOL = "MAINTAB_TOOL";
    }
}
