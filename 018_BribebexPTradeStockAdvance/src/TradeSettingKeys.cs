using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Order settings of the multi-account order panel, under the keys that 028 EntrustPanel reads the
    /// same settings by (its linked-mode switch, default prices and amounts, and after-order actions).
    /// </summary>
    internal static class UniversalConst
    {
        internal const string 委托后加入自选股 = "SystemSetting/IsAddOptionalStock";
        internal const string 委托后清空代码 = "SystemSetting/IsClearStockCode";
        internal const string 委托后清空价格数量 = "SystemSetting/IsClearStockInfo";
        /// <summary>Its own name: no file shows this setting.</summary>
        internal const string 委托风险提示 = "UniversalConst/委托风险提示";
        internal const string 是否启用委托属性捕手类型 = "SystemSetting/IsTradeRelation";
        internal const string 缺省买入委托数量参数 = "SystemSetting/DefaultBuyFixedAmount";
        internal const string 缺省委托价格参数买入类型 = "SystemSetting/DefaultBuyPrice";
        internal const string 缺省委托价格参数卖出类型 = "SystemSetting/DefaultSellPrice";
        internal const string 缺省委托价格参数捕手类型 = "SystemSetting/DefaultPrice";
        internal const string 缺省委托数量买入类型 = "SystemSetting/DefaultBuyAmountType";
        internal const string 缺省委托数量卖出类型 = "SystemSetting/DefaultSellAmountType";
        internal const string 缺省委托数量参数 = "SystemSetting/DefaultSellFixedAmount";
        internal const string 缺省委托数量参数捕手 = "SystemSetting/DefaultFixedAmount";
        internal const string 缺省委托数量捕手类型 = "SystemSetting/DefaultAmountType";
        internal const string 缺省委托数量比例参数买入 = "SystemSetting/DefaultBuyPositionRatio";
        internal const string 缺省委托数量比例参数卖出 = "SystemSetting/DefaultSellPositionRatio";
        internal const string 缺省委托数量比例参数捕手 = "SystemSetting/DefaultPositionRatio";
        internal const string 缺省委托数量金额参数买入 = "SystemSetting/DefaultBuyFixedMoney";
        internal const string 缺省委托数量金额参数卖出 = "SystemSetting/DefaultSellFixedMoney";
        internal const string 缺省委托数量金额参数捕手 = "SystemSetting/DefaultFixedMoney";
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
    /// The withdraw confirmation switch, under the key 033's order queries read it by.
    /// </summary>
    internal static class SettingKeys
    {
        internal const string WithdrawDisappearTip = Constant.IS_CANCEL_ORDER_CONFIRM;
    }

    /// <summary>
    /// Order settings, under the keys that 028 EntrustPanel reads the same settings by.
    /// </summary>
    internal static class ConstIdentifier
    {
        internal const string EntrustConfirm = "SystemSetting/IsEntrustConfirm";
        internal const string AutoSelfSelect = "SystemSetting/IsAddOptionalStock";
        internal const string IsClearStockCode = "SystemSetting/IsClearStockCode";
        internal const string IsClearMark2 = "SystemSetting/IsClearStockInfo";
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
