namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class StockAdvanceStrings
    {
        internal static string ETFTREND_CLASSIFYRESULT => "[StockAdvanceStrings:ETFTREND_CLASSIFYRESULT]";
        internal static string ETFTREND_FILEFILTER => "[StockAdvanceStrings:ETFTREND_FILEFILTER]";
        internal static string ETFTREND_FILESAVE => "[StockAdvanceStrings:ETFTREND_FILESAVE]";
        internal static string ETFTREND_FILESAVEPATH => "[StockAdvanceStrings:ETFTREND_FILESAVEPATH]";
        internal static string ETFTREND_FILTER => "[StockAdvanceStrings:ETFTREND_FILTER]";
        internal static string ETFTREND_GENERATE => "[StockAdvanceStrings:ETFTREND_GENERATE]";
        internal static string ETFTREND_IMPORTCSVERROR => "[StockAdvanceStrings:ETFTREND_IMPORTCSVERROR]";
        internal static string ETFTREND_IMPORTCSVSUCCESS => "[StockAdvanceStrings:ETFTREND_IMPORTCSVSUCCESS]";
        internal static string ETFTREND_ITEMCOUNT => "[StockAdvanceStrings:ETFTREND_ITEMCOUNT]";
        internal static string ETFTREND_NOIMPORT => "[StockAdvanceStrings:ETFTREND_NOIMPORT]";
        internal static string ETFTREND_STARTREADCSV => "[StockAdvanceStrings:ETFTREND_STARTREADCSV]";
        internal static string ETFTREND_STARTWRITEXML => "[StockAdvanceStrings:ETFTREND_STARTWRITEXML]";
        internal static string ETFTREND_TIANCHONG => "[StockAdvanceStrings:ETFTREND_TIANCHONG]";
        internal static string QueryMultiStrategyDataFail => "[StockAdvanceStrings:QueryMultiStrategyDataFail]";
        internal static string SaveMultiStrategyDataFail => "[StockAdvanceStrings:SaveMultiStrategyDataFail]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class Msg
    {
        internal static string Error => "[Msg:Error]";
        internal static string Hint => "[Msg:Hint]";
        internal static string Warning => "[Msg:Warning]";
        internal static string WithdrawDisappearTip => "[Msg:WithdrawDisappearTip]";
        internal static string WithdrawEntrustSuccessTip => "[Msg:WithdrawEntrustSuccessTip]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class Localize
    {
        internal static string ConfirmOperate => "[Localize:ConfirmOperate]";
        internal static string EntrustNoIsNull => "[Localize:EntrustNoIsNull]";
        internal static string EntrustWithDrawSuccess => "[Localize:EntrustWithDrawSuccess]";
        internal static string Fail => "[Localize:Fail]";
        internal static string OperatorSuccess => "[Localize:OperatorSuccess]";
        internal static string Remind => "[Localize:Remind]";
        internal static string SecuprtCannelNotAllow => "[Localize:SecuprtCannelNotAllow]";
        internal static string SecuprtCannelNotify => "[Localize:SecuprtCannelNotify]";
        internal static string Tips => "[Localize:Tips]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class ConstAppResource
    {
        internal static string Error => "[ConstAppResource:Error]";
        internal static string Prompt => "[ConstAppResource:Prompt]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class Rm
    {
        internal static string AccountPrompt => "[Rm:AccountPrompt]";
    }
}

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class Messages
    {
        internal static string StockHandicapSweepMonitorInfo001 => "[Messages:StockHandicapSweepMonitorInfo001]";
        internal static string StockHandicapSweepMonitorInfo002 => "[Messages:StockHandicapSweepMonitorInfo002]";
        internal static string StockHandicapSweepMonitorInfo003 => "[Messages:StockHandicapSweepMonitorInfo003]";
        internal static string StockHandicapSweepMonitorInfo004 => "[Messages:StockHandicapSweepMonitorInfo004]";
        internal static string StockHandicapSweepMonitorInfo010 => "[Messages:StockHandicapSweepMonitorInfo010]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class DicBusinessType
    {
        internal static string BusMenu_T1Entrust => "[DicBusinessType:BusMenu_T1Entrust]";
    }
}
