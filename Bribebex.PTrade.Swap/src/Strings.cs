namespace Bribebex.PTrade.Swap
{
    /// <summary>
    /// Texts of the swap order panel's checks and replies ({0} the order id).
    /// </summary>
    internal static class Strings
    {
        public const string EntrustSuccess = "委托成功，委托编号：{0}";
        public const string InvalidSymbol = "请输入有效的证券代码";
        public const string InvalidEntrustPrice = "请输入有效的委托价格";
        public const string InvalidEntrustAmount = "请输入有效的委托数量";
        public const string InvalidRemark = "备注含有非法字符";
    }

    /// <summary>
    /// Titles of the swap order panel's message boxes.
    /// </summary>
    internal static class DialogTitle
    {
        public const string Info = "提示";
        public const string Warn = "警告";
    }
}
