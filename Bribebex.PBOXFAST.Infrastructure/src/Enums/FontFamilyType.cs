namespace Bribebex.PBOXFAST.Infrastructure.Enums
{
    /// <summary>
    /// 字体类型
    /// </summary>
    public enum FontFamilyType
    {
        /// <summary>
        /// 宋体
        /// </summary>
        [System.ComponentModel.Description("宋体")]
        Arial,
        /// <summary>
        /// 微软雅黑
        /// </summary>
        [System.ComponentModel.Description("微软雅黑")]
        YaHei
    }
}
