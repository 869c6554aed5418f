namespace TORREBEX.Plus
{
    /// <summary>
    /// Numeric values are explicit (0–3), so stored or bound values depend on them and should not
    /// be renumbered.
    /// </summary>
    public enum SelectMode
    {
        /// <summary>
        /// 默认 info.版本库.版本库 ==》 版本库.版本库
        /// </summary>
        Default = 0,
        /// <summary>
        /// 全部
        /// </summary>
        All = 1,
        /// <summary>
        /// 第一个点后不加 （info.版本库-> 版本库; info.版本库.版本库 ==> 版本库.版本库）
        /// </summary>
        AfterDot = 2,
        /// <summary>
        /// 单点只加一个 info.版本库 ==》 版本库; info.版本库.版本库 ==》 版本库.版本库
        /// </summary>
        AfterDotOne = 3
    }
}
