// Tables of the basket order screen that no file of the tree holds. Keys into the program's own
// settings take the key's own name as value (the shipped settings hold no value under them);
// captions, texts and codes that another piece of the screen shows for the same rule take that
// value (named in each line); compare-only codes that no file shows are inert tokens that match nothing.

namespace Bribebex.PTrade.Stock.Basket
{
    internal static partial class SettingKeys
    {
        /// <summary>The current-basket slot of the trade-number list ("" as BasketTradeViewModel.RefreshData.cs compares it, BasketProcessInfo.NoTrade).</summary>
        internal const string CurrentBasketTradeInit = BasketProcessInfo.NoTrade;
        /// <summary>The default price-type setting, read under this name by MessageBus_OnConfigChanged.</summary>
        internal const string DefaultEntrustPriceType = "EntrustPriceType";

        // Captions of the auto cancel-and-resend button (AutoWithdrawAndAddContent).
        /// <summary>While no automatic cancel-and-resend runs (the text BasketConfigInit starts with).</summary>
        internal const string HangUpAutoWithdraw = "自动撤单补单";
        /// <summary>While the automatic cancel-and-resend runs (the caption InitAndLoad's warning tells the user to press).</summary>
        internal const string ResumeAutoWithdraw = "恢复自动撤单补单";
    }

    /// <summary>The basket defaults, under the names MessageBus_OnConfigChanged reads them.</summary>
    internal static class LocalConfigKeyConst
    {
        internal const string OverPriceType = "AboutSwitch";
        internal const string OverPriceValue = "OverPriceValue";
        internal const string EntrustType = "ControlTypeWithMoney";
        internal const string BasketAmount = "controlWithEnoughAmount";
        internal const string InterestAmount = "controlWithMoneyValue";
    }

    internal static class EntrustTypeConst
    {
        /// <summary>Sizing by component amounts (MessageBus_OnConfigChanged pairs it with controlWithEnoughAmount).</summary>
        internal const string RightGet = "成份股足量";
        /// <summary>Entrust types whose sells are capped at the enable amount ("3456" in ExceedAmount).</summary>
        internal const string InterestLeftSell = "3456";
    }

    internal static class EntrustBsConst
    {
        /// <summary>As UpdateRatio compares EntrustBsType.</summary>
        internal const string Buy = "买入";
    }

    internal static class ComboBoxConst
    {
        /// <summary>As EntrustQueryByTradeNo's filter names it.</summary>
        internal const string Text_Entrust_All = "全部";
    }

    internal static class BasketProcessStatus
    {
        /// <summary>As AutoWithdrawAndResend shows them.</summary>
        internal const string Sucess = "完成";
        internal const string Intrade = "未完成";
    }

    internal static class ComponentStatus
    {
        /// <summary>The halt and limit statuses MarketStatus gives a quote.</summary>
        internal const string Halt = "等待报价";
        internal const string Rise = "未涨停";
        internal const string Down = "未跌停";
    }

    internal static class ModuleKeyConst
    {
        internal const string Stock = "ModuleKeyConst.Stock";
    }

    internal static class ToolMenuIdConst
    {
        internal const string TradeParameters = "ToolMenuIdConst.TradeParameters";
    }

    /// <summary>The move-focus shortcut keys, as 028 EntrustPanel names them.</summary>
    internal static class TradeInputKeyConst
    {
        internal const string ShortKeyPrevious = Bribebex.PBOXFAST.Infrastructure.Constant.SHORTCUT_PREV_INPUT;
        internal const string ShortKeyNext = Bribebex.PBOXFAST.Infrastructure.Constant.SHORTCUT_NEXT_INPUT;
    }

    internal static class ShortCode
    {
        internal const string EntrustBasket = "{ShortCode:EntrustBasket}";
    }

    internal static class QuoteMarketCodes
    {
        internal const string ShangHai = "{QuoteMarketCodes:ShangHai}";
        internal const string ShenZhen = "{QuoteMarketCodes:ShenZhen}";
        internal const string SGE = "{QuoteMarketCodes:SGE}";
        internal const string CFFEXSTR = "{QuoteMarketCodes:CFFEXSTR}";
        internal const string CZCE = "{QuoteMarketCodes:CZCE}";
        internal const string DCE = "{QuoteMarketCodes:DCE}";
    }

    internal static class QuoteSecuType
    {
        internal const string SecuTypeUnknown = "{QuoteSecuType:SecuTypeUnknown}";
    }

    /// <summary>The HK Connect exchange types ("45"/"46", as MatchUnfinishedEntrusts routes them); every use takes both.</summary>
    internal static class MarketCode
    {
        internal const string HkConnectShStr = "45";
        internal const string HkConnectSzStr = "46";
    }

    internal static class FundType
    {
        /// <summary>The plain-order entrust property ("0"), as AddAlgorithmicViewModel and the import send it.</summary>
        internal const string Normal = Bribebex.PBOXFAST.Infrastructure.Constant.DICT_ENTRUST_PROP_0;
    }

    internal static class Setting
    {
        internal const string _IsPreExportTipsKey = "Setting._IsPreExportTipsKey";
        internal const string _RegisteSureFlagKey = "Setting._RegisteSureFlagKey";
        internal const string _GridControlName = "gridComponentBasket";
        internal const string HkMarketCode = "{Setting:HkMarketCode}";
        /// <summary>As EntrustTypeConst.InterestLeftSell (the same sell cap).</summary>
        internal const string ComponentEntrustType = EntrustTypeConst.InterestLeftSell;
    }
}
