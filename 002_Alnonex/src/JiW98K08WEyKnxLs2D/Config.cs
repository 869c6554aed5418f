namespace JiW98K08WEyKnxLs2D
{
    internal static class Config
    {
        /// <summary>
        /// 成功时的应答结果
        /// </summary>
        internal const string OK = "0";
    }
}
