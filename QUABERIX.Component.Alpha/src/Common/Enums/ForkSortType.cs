/*
 * Internal sort order, ascending (Acs, 0) or descending (Desc, 1).
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    internal enum ForkSortType
    {
        [Description("从小到大")]
        Acs,
        [Description("从大到小")]
        Desc
    }
}
