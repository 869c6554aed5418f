namespace TORREBEX.WPF.WebBrowser
{
    /// <summary>
    /// 打印预览模式.
    /// </summary>
    public enum PrintPreviewMode
    {
        /// <summary>
        /// 常规
        /// </summary>
        Common,
        /// <summary>
        /// 开发.Dev-DoPrint
        /// </summary>
        Dev,
        /// <summary>
        /// 用户控制是否打印
        /// </summary>
        User
    }
}
