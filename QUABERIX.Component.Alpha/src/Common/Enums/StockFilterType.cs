/*
 * Listing-age windows of half a year, one year and three months, valued 0 to 2.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    internal enum StockFilterType
    {
        [Description("上市半年内")]
        HalfYear,
        [Description("上市一年内")]
        AllYear,
        [Description("上市三个月内")]
        ThreeMonth
    }
}
