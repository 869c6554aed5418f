using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// 因子方式类型
    /// </summary>
    public enum FactorMethodType
    {
        /// <summary>
        /// 打分
        /// </summary>
        [Description("打分机制")]
        Score = 0,
        /// <summary>
        /// 因子暴露
        /// </summary>
        [Description("因子暴露")]
        Expose = 1
    }
}
