/*
 * Comparison choices with explicit values: 0 to 6 cover value and rank comparisons, and a separate
 * range from 100 to 103 covers empty, no selection, between and custom.
 */
using System.ComponentModel;

namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum CompareSymbolType
    {
        [Description("大于")]
        Greater=0,
        [Description("小于")]
        Less=1,
        [Description("等于")]
        Equal=2,
        [Description("区间")]
        Interval=3,
        [Description("排名最大")]
        RankTop=4,
        [Description("排名最小")]
        RankButtom=5,
        [Description("排名区间")]
        RankInterval=6,
        [Description("空")]
        Empty=100,
        [Description("不选")]
        Noselect=101,
        [Description("介于")]
        Between=102,
        [Description("自定义")]
        Custom=103
    }
}
