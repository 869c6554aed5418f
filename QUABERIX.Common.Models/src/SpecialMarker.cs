using System;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 排序分组查询的特殊标记（可组合）；快照的 SpecialMarker 以数字字符串带出这些位。
    /// </summary>
    [Flags]
    public enum SpecialMarker : long
    {
        None = 0,
        CFFEX = 1 << 1,
        CHINA_FUTURE_COMMODITY = 1 << 2,
        CHINA_FUTURE_FINANCIAL = 1 << 3,
        PriceUpOver5 = 1 << 4,
        PriceUpDown3 = 1 << 5
    }
}
