namespace SELLAFEN
{
    /// <summary>Messages the modules share.</summary>
    public static class CommonMessageDefine
    {
        /// <summary>An account switch refused: the same account again, or a monitor still runs on the current one.</summary>
        public const string NOT_CAN_CHANGE_ACCOUNT = "账户未变或仍有监控在运行，不能切换账户";
    }
}
