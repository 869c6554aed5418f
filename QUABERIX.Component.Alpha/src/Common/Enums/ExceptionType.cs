/*
 * Its single member, DotFive, has value 1 and is described as "0.5%".
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum ExceptionType
    {
        /// <summary>
        /// 修改录入
        /// </summary>
        [Description("0.5%")]
        DotFive = 1
    }
}
