/*
 * Period choices run from every day (0) to every year (5); TwoQuarter (4) is described as every
 * half year.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum TWareHousePeriodType
    {
        [Description("每天")]
         Day=0,
        [Description("每周")]
         Week=1,
        [Description("每月")]
        Month=2,
        [Description("每季度")]
        Quarter=3,
        [Description("每半年")]
        TwoQuarter=4,
        [Description("每年")]
        Year=5
    }
}
