using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Order settings of the multi-account order panel, under the keys that 028 EntrustPanel reads the
    /// same settings by (its linked-mode switch, default prices and amounts, and after-order actions).
    /// </summary>
    internal static class UniversalConst
    {
        internal const string 委托后加入自选股 = Constant.IS_ADD_OPTIONAL_STOCK;
        internal const string 委托后清空代码 = Constant.IS_CLEAR_STOCK_CODE;
        internal const string 委托后清空价格数量 = Constant.IS_CLEAR_STOCK_INFO;
        /// <summary>Its own name: no file shows this setting.</summary>
        internal const string 委托风险提示 = "UniversalConst/委托风险提示";
        internal const string 是否启用委托属性捕手类型 = Constant.IS_TRADE_RELATION;
        internal const string 缺省买入委托数量参数 = Constant.DEFAULT_BUY_FIXED_AMOUNT;
        internal const string 缺省委托价格参数买入类型 = Constant.DEFAULT_BUY_PRICE;
        internal const string 缺省委托价格参数卖出类型 = Constant.DEFAULT_SELL_PRICE;
        internal const string 缺省委托价格参数捕手类型 = Constant.DEFAULT_PRICE;
        internal const string 缺省委托数量买入类型 = Constant.DEFAULT_BUY_AMOUNT_TYPE;
        internal const string 缺省委托数量卖出类型 = Constant.DEFAULT_SELL_AMOUNT_TYPE;
        internal const string 缺省委托数量参数 = Constant.DEFAULT_SELL_FIXED_AMOUNT;
        internal const string 缺省委托数量参数捕手 = Constant.DEFAULT_FIXED_AMOUNT;
        internal const string 缺省委托数量捕手类型 = Constant.DEFAULT_AMOUNT_TYPE;
        internal const string 缺省委托数量比例参数买入 = Constant.DEFAULT_BUY_POSITION_RATIO;
        internal const string 缺省委托数量比例参数卖出 = Constant.DEFAULT_SELL_POSITION_RATIO;
        internal const string 缺省委托数量比例参数捕手 = Constant.DEFAULT_POSITION_RATIO;
        internal const string 缺省委托数量金额参数买入 = Constant.DEFAULT_BUY_FIXED_MONEY;
        internal const string 缺省委托数量金额参数卖出 = Constant.DEFAULT_SELL_FIXED_MONEY;
        internal const string 缺省委托数量金额参数捕手 = Constant.DEFAULT_FIXED_MONEY;
    }

    /// <summary>
    /// The entrust-property dictionary, where 028 EntrustPanel and MultiEntrustPanel read it.
    /// </summary>
    internal static partial class TradeConst
    {
        internal const string CATEGORY_TRADE = "Dictionary";
        internal const string ITEM_ENTRUST_PROPS = "EntrustProp";
    }

    /// <summary>
    /// Keys into the program's own settings. The credit binding is read where 028 LoginHelper saves
    /// it (Default/AccountGroup/&lt;fund account&gt; with credit_fund_account and credit_password);
    /// LOGINVIEW_CREDIT is its own name, and the shipped settings hold no value under it.
    /// </summary>
    internal static class DictionaryKeys
    {
        internal const string AUTO_RELOGIN_CREDIT_KEY = "{0}/{1}";
        internal const string AUTO_RELOGIN_CREDIT_COLUMN = Constant.DEFAULT_ACCOUNT_GROUP;
        internal const string AUTO_RELOGIN_CREDIT_ACCOUNT = "credit_fund_account";
        internal const string AUTO_RELOGIN_CREDIT_PWD = "credit_password";
        internal const string LOGINVIEW_CREDIT = "DictionaryKeys/LOGINVIEW_CREDIT";
    }

    /// <summary>
    /// The withdraw confirmation switch, under the key 033's order queries read it by; the one-key clear's settings,
    /// under the keys 017's one-key clear page (StockClearViewModel) saves them by; the double-click flag, under the
    /// key 074's position query reads for the same choice; the clear button's place, under 001's key for it.
    /// </summary>
    internal static partial class SettingKeys
    {
        internal const string WithdrawDisappearTip = Constant.IS_CANCEL_ORDER_CONFIRM;
        internal const string ClearButtonLocation = Constant.DEFAULT_CONFIG_CLEAR_BUTTON_LOCATION;
        internal const string PositionDoubleClickMeanSellFlag = "是否开启双击买入";
        internal const string QueryPosition_ByOneKeyClear_Handicap = "ClearPositionPrice";
        internal const string QueryPosition_ByOneKeyClear_Value = "ClearPositionPrecent";
        internal const string QueryPosition_ByOneKeyClear_FixedAmount = "ClearPositionBalance";
        internal const string QueryPosition_ByOneKeyClear_Type = "DefaultAmountIndex";

        /// <summary>Maximum split count of the new ETF trend's ETF orders (an own-name key: nothing is shipped under it).</summary>
        internal const string ETF_MAX_SPLIT_COUNT = "ETF_MAX_SPLIT_COUNT";
    }

    /// <summary>
    /// Order settings, under the keys that 028 EntrustPanel reads the same settings by.
    /// </summary>
    internal static class ConstIdentifier
    {
        internal const string EntrustConfirm = Constant.IS_ENTRUST_CONFIRM;
        internal const string AutoSelfSelect = Constant.IS_ADD_OPTIONAL_STOCK;
        internal const string IsClearStockCode = Constant.IS_CLEAR_STOCK_CODE;
        internal const string IsClearMark2 = Constant.IS_CLEAR_STOCK_INFO;
    }

    /// <summary>
    /// The refinancing apply modes, where 040's RefApplySloEntrustViewModel reads them.
    /// </summary>
    internal static class ConstAppConfig
    {
        internal const string Node = Bribebex.PTrade.Core.EntrustPanel.SYS_SEC_MARGIN;
        internal const string RefpreapplyModes = "refapplymode";
    }
}
