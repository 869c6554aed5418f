namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class AuxiliaryResource
    {
        internal static AuxiliaryResource Current { get; } = new AuxiliaryResource();
        internal string EntrustNoWithdrawSuccess => "[AuxiliaryResource:EntrustNoWithdrawSuccess]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class BaseResource
    {
        internal static BaseResource Current { get; } = new BaseResource();
        internal string CharUnderline => "[BaseResource:CharUnderline]";
        internal string Confirm => "[BaseResource:Confirm]";
        internal string FormatTime2 => "[BaseResource:FormatTime2]";
        internal string FormatTime3 => "[BaseResource:FormatTime3]";
        internal string Status => "[BaseResource:Status]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class CsvResource
    {
        internal static CsvResource Current { get; } = new CsvResource();
        internal string FileSuffix => "[CsvResource:FileSuffix]";
        internal string PathFlag => "[CsvResource:PathFlag]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class ETFAutoArbitrageResource
    {
        internal static ETFAutoArbitrageResource Current { get; } = new ETFAutoArbitrageResource();
        internal string BuyTriggerType => "[ETFAutoArbitrageResource:BuyTriggerType]";
        internal string SellTriggerType => "[ETFAutoArbitrageResource:SellTriggerType]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class EtfAuxiliaryResource
    {
        internal static EtfAuxiliaryResource Current { get; } = new EtfAuxiliaryResource();
        internal string ChooseExportFolder => "[EtfAuxiliaryResource:ChooseExportFolder]";
        internal string ComponentMonitor => "[EtfAuxiliaryResource:ComponentMonitor]";
        internal string ComponentTransaction => "[EtfAuxiliaryResource:ComponentTransaction]";
        internal string NotWithdrawal => "[EtfAuxiliaryResource:NotWithdrawal]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class EtfOptionalResource
    {
        internal static EtfOptionalResource Current { get; } = new EtfOptionalResource();
        internal string OperationNoneTip => "[EtfOptionalResource:OperationNoneTip]";
        internal string Warning => "[EtfOptionalResource:Warning]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class ModelResource
    {
        internal static ModelResource Current { get; } = new ModelResource();
        internal string Error => "[ModelResource:Error]";
        internal string Info => "[ModelResource:Info]";
        internal string Tip => "[ModelResource:Tip]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal sealed class TradingResource
    {
        internal static TradingResource Current { get; } = new TradingResource();
        internal string ArbitrageProcessRunning => "[TradingResource:ArbitrageProcessRunning]";
        internal string AutoCanceling => "[TradingResource:AutoCanceling]";
        internal string ClearProcessTip => "[TradingResource:ClearProcessTip]";
        internal string ConfirmWithAll => "[TradingResource:ConfirmWithAll]";
        internal string ConfirmWithdrawalEntrust => "[TradingResource:ConfirmWithdrawalEntrust]";
        internal string ExchangeTypeKey => "[TradingResource:ExchangeTypeKey]";
        internal string ExportSuccessTip => "[TradingResource:ExportSuccessTip]";
        internal string FileMonitorTime => "[TradingResource:FileMonitorTime]";
        internal string MonitorNotRunning => "[TradingResource:MonitorNotRunning]";
        internal string NoArbitrageProcessToDelete => "[TradingResource:NoArbitrageProcessToDelete]";
        internal string NotSelectedMonitorID => "[TradingResource:NotSelectedMonitorID]";
        internal string QuoteMarketPrimary => "[TradingResource:QuoteMarketPrimary]";
        internal string QuoteMarketSecondary => "[TradingResource:QuoteMarketSecondary]";
        internal string SelectedMonitorNoIsStop => "[TradingResource:SelectedMonitorNoIsStop]";
        internal string StopProcessTip => "[TradingResource:StopProcessTip]";
        internal string WithdrawRecordNone => "[TradingResource:WithdrawRecordNone]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class SysStrings
    {
        internal static string BUY => "[SysStrings:BUY]";
        internal static string ETFTREND_BUY_APPLY_BUY_ETF_ENTRUST_ALREADY_COMMQIT => "[SysStrings:ETFTREND_BUY_APPLY_BUY_ETF_ENTRUST_ALREADY_COMMQIT]";
        internal static string ETFTREND_ENTRUST_COMMITTED_FORMAT => "[SysStrings:ETFTREND_ENTRUST_COMMITTED_FORMAT]";
        internal static string ETFTREND_ETF_ENTRUST_AMOUNT_INSUFFICIENT_FORMAT => "[SysStrings:ETFTREND_ETF_ENTRUST_AMOUNT_INSUFFICIENT_FORMAT]";
        internal static string ETFTREND_ETF_SPLIT_COUNT_LIMIT_FORMAT => "[SysStrings:ETFTREND_ETF_SPLIT_COUNT_LIMIT_FORMAT]";
        internal static string ETFTREND_SELL_REDEMPTION_ETF_ENTRUST_ALREADY_COMMQIT => "[SysStrings:ETFTREND_SELL_REDEMPTION_ETF_ENTRUST_ALREADY_COMMQIT]";
        internal static string ETFTREND_TRADE_ETF_BATCH_ENTRUST_WITH_COMPONENT_CODES_TO_ADD => "[SysStrings:ETFTREND_TRADE_ETF_BATCH_ENTRUST_WITH_COMPONENT_CODES_TO_ADD]";
        internal static string SELL => "[SysStrings:SELL]";
        internal static string SYSTEM_TIP => "[SysStrings:SYSTEM_TIP]";
        internal static string SYSTEM_WARN => "[SysStrings:SYSTEM_WARN]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class LanguageResource
    {
        internal static string NewETFTrend_Safety_Warning => "[LanguageResource:NewETFTrend_Safety_Warning]";
    }

    /// <summary>
    /// Stand-in for the missing text resources that no file of the tree holds: each entry gives an opaque token made
    /// from its own name, the same one each time.
    /// </summary>
    internal static class MessageLanguage
    {
        internal static string ETFTrd_QueryEntrustInfo => "[MessageLanguage:ETFTrd_QueryEntrustInfo]";
        internal static string ETFTrd_QueryFundInfo => "[MessageLanguage:ETFTrd_QueryFundInfo]";
        internal static string ETFTrd_QueryPositionInfo => "[MessageLanguage:ETFTrd_QueryPositionInfo]";
    }
}
