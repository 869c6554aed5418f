using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    /// <summary>
    /// Each value equals its number of levels, for example Ten is 10.
    /// </summary>
    public enum GearType
    {
        /// <summary>
        /// 5档
        /// </summary>
        [Description("5档")]
        Five = 5,
        /// <summary>
        /// 10档
        /// </summary>
        [Description("10档")]
        Ten = 10,
        /// <summary>
        /// 20档
        /// </summary>
        [Description("20档")]
        Twenty = 20,
        /// <summary>
        /// 50档
        /// </summary>
        [Description("50档")]
        Fifty = 50
    }
}
