using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// All is 0; the other values match the industry level.
    /// </summary>
    public enum RangeType
    {
        /// <summary>
        /// 全部
        /// </summary>
        [Description("全部")]
        All=0,

        /// <summary>
        /// 一级行业
        /// </summary>
        [Description("一级行业")]
        First = 1,

        /// <summary>
        /// 二级行业
        /// </summary>
        [Description("二级行业")]
        Second = 2
    }
}
