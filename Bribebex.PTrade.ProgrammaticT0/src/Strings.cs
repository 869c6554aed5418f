namespace Bribebex.PTrade.ProgrammaticT0
{
    /// <summary>
    /// Message box texts of the strategy stock list.
    /// </summary>
    internal static class Strings
    {
        public const string CueMessage = "提示";
        public const string BusinessAlert = "业务提示";
        public const string OperationNotSupported = "当前状态不支持该操作";
        public const string IsConfirmStopStrategy = "是否确认停止该策略？";
        public const string IsConfirmStartStrategy = "是否确认启动该策略？";
    }
}
