namespace RegisterResults
{
    internal static class SDKDef
    {
        /// <summary>
        /// 成功时的应答结果
        /// </summary>
        internal const string DEFAULT_STR = "0";
    }
}
