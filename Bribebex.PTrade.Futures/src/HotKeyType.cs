namespace Bribebex.PTrade.Futures
{
    /// <summary>
    /// 期货委托查询的快捷键（ShortcutsMessage.ShortcutKey）
    /// </summary>
    internal static class HotKeyType
    {
        public const string FutuWithdrawAll = "FutuWithdrawAll";
        public const string FutuWithdrawChecked = "FutuWithdrawChecked";
        public const string FutuWithdrawOrderSelectAll = "FutuWithdrawOrderSelectAll";
    }
}
