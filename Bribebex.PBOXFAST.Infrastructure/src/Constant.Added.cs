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

        // 018's multi-account screen (MulAccountViewModel): the contracts of its tabs are the tab screens' exports, and
        // the keys it hands to the company's GetMulAccountPlugins are those the companies (028 HSCompany, …) look up.
        public const string MULACCOUNT_J_TRADE = "MulAccountTrade";
        public const string MULACCOUNT_J_NEW_SHARE = "MulAccountNewShare";
        public const string MULACCOUNT_J_OPENEDFUND_TRADE = "MulAccountOpenedFundTrade";
        public const string MULACCOUNT_J_HK_TRADE = "MulAccountHKTradeViewModel";
        public const string MULACCOUNT_SECUPT_TRADE = "MulAccountSecuptTradeViewModel";
        public const string REF_APPLY_SLO_ENTRUST_RIGHT_MUL = "MulRefApplySloEntrustViewModel";
        public const string MULACCOUNT_ONLINE_VOTE_INFO = "MulOnlineVoteInfoViewModel";
        public const string CREDIT_MG_RIGHT_MUL = "MulAccountQueryMarginAssetViewModel";
        public const string SECUPT_TRADE = "MulAccountSecuptTrade";
        public const string REF_APPLY_SLO_ENTRUST_RIGHT = "MulRefApplySloEntrust";
        public const string ONLINE_VOTE_INFO = "MulOnlineVoteInfo";

        /// <summary>
        /// The system-config list of the multi-account screen's tabs for a tool id (own name: none ships, so the
        /// company's default tabs are shown).
        /// </summary>
        public const string MULHS_ACCOUNT_TOOL_CONFIGITEM = "MULHS_ACCOUNT_TOOL_CONFIGITEM/{0}";

        /// <summary>Caption of the day-trade strategy screen's message boxes (an opaque token made from its name).</summary>
        public const string TIPS = "{Constant:TIPS}";

        // Settings keys that 018's grab-trade screen reads and no file gives (named in the README).
        /// <summary>The grab-trade screen's parameter section (an own name: the screen's).</summary>
        public const string CONFIG_TOOL_GRABTRADE = "GrabTradeViewModel";

        /// <summary>The grab-trade screen's big-font switch (an own-name key: off).</summary>
        public const string MODULECONFIG_ISENABLEBIGFONTSIZE = "MODULECONFIG_ISENABLEBIGFONTSIZE";

        /// <summary>The position double-click sends the code to the sell panel: the switch 028's order panels read for
        /// the same rule.</summary>
        public const string SETTING_POSITION_DOUBLECLICK_CLEAR_BOARD = "SystemSetting/IsClickPositionToSell";

        /// <summary>
        /// 074's bond-bid screen: its id and scene type are own-name keys (no scene ships under
        /// it, so the screen builds its default layout); its query group is the one query-group
        /// export; its withdraw tab (titled 价差预警 there) is the bond trades' real-time list, whose
        /// withdraw (撤回) its rows take.
        /// </summary>
        public const string BOND_BID_ENTRUST_ID = "BOND_BID_ENTRUST_ID", MENU_BOND_BID = "MENU_BOND_BID",
            BOND_BID_ID_QUERY_GROUP_PANEL = MENU_VIEW_QUERYENTRUST, BOND_BID_ID_WITHDRAW = "QueryBondTradeBtjViewModel";

        /// <summary>
        /// Shortcut keys that 033's margin resale screen handles (own names: no shipped shortcut
        /// setting names them).
        /// </summary>
        public const string SHORTCUT_POSITION = "SHORTCUT_POSITION", SHORTCUT_CANCEL = "SHORTCUT_CANCEL",
            SHORTCUT_CANCEL_BUY = "SHORTCUT_CANCEL_BUY", SHORTCUT_CANCEL_SELL = "SHORTCUT_CANCEL_SELL",
            SHORTCUT_NEGATIVE_CONTROL = "SHORTCUT_NEGATIVE_CONTROL", SHORTCUT_CIRCLE = "SHORTCUT_CIRCLE",
            SHORTCUT_MODIFY = "SHORTCUT_MODIFY", SHORTCUT_CANCEL_ALL = "SHORTCUT_CANCEL_ALL", SHORTCUT_DEAL = "SHORTCUT_DEAL";

        /// <summary>
        /// 019's auto-import basket screen. The confirm setting is the key its template reader reads
        /// the same flag under; the two hotkeys are the two shortcuts its InitKeys registers (upload
        /// imports, auto-run places); the map separator is the one its saved-row loader keys the same
        /// map with; the menu module and item of its portfolio upload service, the log category and
        /// the row flag take their own names; the withdrawn swap order statuses are an inert token.
        /// </summary>
        public const string EntrustConfirm = "BasketImport_NeedConfirmEntrust";
        public const string QueryKey = "BasketAutoImportView_Upload";
        public const string EntrustKey = "BasketAutoImportView_AutoRun";
        public const string StrLinkage = "094*4494913.353***2099740.13*8314361978*8";
        public const string MENU_BASKET_NORMALSTOCK = "MENU_BASKET_NORMALSTOCK";
        public const string MENU_CLASS_BATCH_TOOL = "MENU_CLASS_BATCH_TOOL";
        public const string LogPydm = "LogPydm";
        public const string Yes = "Yes";
        public const string OrderWithdawred = "{Constant:OrderWithdawred}";

        // 031's quote list (OptionalStockViewModel) finds its parts in OptionalStockView.xaml by these
        // names: the one element of each type, and of the two quote boards the default one as the
        // main board and the extended one as the option board.
        public const string ALL_QUOTE_BOARD = "QuoteSimpleBoardDefault";
        public const string OPTION_QUOTE_BOARD = "QuoteSimpleBoardExtend";
        public const string OPTION_QUICK_SELECTION = "OptionalStockComboBox";
        public const string MRI_QUICK_SELECTION = "MRIComboBox";
        public const string MENU_LOGO = "QuoteBlockMenu";
        public const string QUOTE_CHART = "kLineChart";

        // Its list and menu texts, board categories, sort column and fund-flow block, which no file
        // gives: opaque tokens made from their names (compared only with each other, or with menu
        // names of the quote server's menu files, which then never match).
        public const string MY_STOCK = "{Constant:MY_STOCK}";
        public const string HOLD_STOCK = "{Constant:HOLD_STOCK}";
        public const string CREDIT_HOLD_STOCK = "{Constant:CREDIT_HOLD_STOCK}";
        public const string MY_FAVORITES = "{Constant:MY_FAVORITES}";
        public const string MRI_SH_SZ = "{Constant:MRI_SH_SZ}";
        public const string MRI_HOT = "{Constant:MRI_HOT}";
        public const string PRICE_UP_OVER_5 = "{Constant:PRICE_UP_OVER_5}";
        public const string PRICE_UP_DOWN_3 = "{Constant:PRICE_UP_DOWN_3}";
        public const string MARKET_SETTING = "{Constant:MARKET_SETTING}";
        public const string ALL_MARKET = "{Constant:ALL_MARKET}";
        public const string FUND_FLOW = "{Constant:FUND_FLOW}";
        public const string MENU_STOCK_OPTION = "{Constant:MENU_STOCK_OPTION}";
        public const string MENU_MRI = "{Constant:MENU_MRI}";
        public const string RANK_SORT_COLUMN = "{Constant:RANK_SORT_COLUMN}";

        // A key into the program's own settings (its own name; the shipped settings hold no value under it).
        public const string QUOTATION_PAGE_SETINFO_CONFIG = "QUOTATION_PAGE_SETINFO_CONFIG";

        // The window class of the outside market program that 031's MarketHost embeds (an opaque token).
        public const string MARKET_PROCESS_NAME = "{Constant:MARKET_PROCESS_NAME}";
    }
}
