using System;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// Values start at 1; none of them is 0.
    /// </summary>
    public enum FlagType
    {
        /// <summary>
        /// 本身
        /// </summary>
        Self = 1,
        /// <summary>
        /// 全局单选
        /// </summary>
        Single = 2,
        /// <summary>
        /// 全局多选
        /// </summary>
        Multiple = 3,
        /// <summary>
        /// 不互斥的同级多选
        /// </summary>
        SMultiple = 4

    }
}
