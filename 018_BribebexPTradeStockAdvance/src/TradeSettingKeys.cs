using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    internal static class UniversalConst
    {
        internal const string 委托后加入自选股 = "UniversalConst/委托后加入自选股";
        internal const string 委托后清空代码 = "UniversalConst/委托后清空代码";
        internal const string 委托后清空价格数量 = "UniversalConst/委托后清空价格数量";
        internal const string 委托风险提示 = "UniversalConst/委托风险提示";
        internal const string 是否启用委托属性捕手类型 = "UniversalConst/是否启用委托属性捕手类型";
        internal const string 缺省买入委托数量参数 = "UniversalConst/缺省买入委托数量参数";
        internal const string 缺省委托价格参数买入类型 = "UniversalConst/缺省委托价格参数买入类型";
        internal const string 缺省委托价格参数卖出类型 = "UniversalConst/缺省委托价格参数卖出类型";
        internal const string 缺省委托价格参数捕手类型 = "UniversalConst/缺省委托价格参数捕手类型";
        internal const string 缺省委托数量买入类型 = "UniversalConst/缺省委托数量买入类型";
        internal const string 缺省委托数量卖出类型 = "UniversalConst/缺省委托数量卖出类型";
        internal const string 缺省委托数量参数 = "UniversalConst/缺省委托数量参数";
        internal const string 缺省委托数量参数捕手 = "UniversalConst/缺省委托数量参数捕手";
        internal const string 缺省委托数量捕手类型 = "UniversalConst/缺省委托数量捕手类型";
        internal const string 缺省委托数量比例参数买入 = "UniversalConst/缺省委托数量比例参数买入";
        internal const string 缺省委托数量比例参数卖出 = "UniversalConst/缺省委托数量比例参数卖出";
        internal const string 缺省委托数量比例参数捕手 = "UniversalConst/缺省委托数量比例参数捕手";
        internal const string 缺省委托数量金额参数买入 = "UniversalConst/缺省委托数量金额参数买入";
        internal const string 缺省委托数量金额参数卖出 = "UniversalConst/缺省委托数量金额参数卖出";
        internal const string 缺省委托数量金额参数捕手 = "UniversalConst/缺省委托数量金额参数捕手";
    }

    /// <summary>
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    internal static partial class TradeConst
    {
        internal const string CATEGORY_TRADE = "TradeConst/CATEGORY_TRADE";
        internal const string ITEM_ENTRUST_PROPS = "TradeConst/ITEM_ENTRUST_PROPS";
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
    /// Keys into the program's own settings; each value is the key's own name, and the shipped settings hold no value under it.
    /// </summary>
    internal static class SettingKeys
    {
        internal const string WithdrawDisappearTip = "SettingKeys/WithdrawDisappearTip";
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
