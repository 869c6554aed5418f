namespace Alnonex.H5.SDK
{
    internal static class Config
    {
        /// <summary>
        /// 成功时的应答结果
        /// </summary>
        internal const string OK = "0";
    }
}
