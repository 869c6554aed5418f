namespace QUABERIX.Common.Models
{
    /// <summary>
    /// K线周期。同一周期在各版本的调用方里有不同的名字，取相同的值。
    /// </summary>
    public enum KLinePeriod
    {
        Min1 = 1,
        MIN1 = Min1,
        Minute = Min1,
        OneMin = Min1,
        OneMinute = Min1,
        KLine_1Minute = Min1,
        MinuteLine1 = Min1,
        CK5 = 5,
        Min30 = 30,
        Day = 1440,
        D = Day,
        day = Day,
        DAY = Day,
        Daily = Day,
        Day1 = Day,
        DayLine = Day,
        KLINE_DAY = Day,
        KLine_Day = Day,
        OneDay = Day,
        Period1Day = Day,
        Weekly = 10080
    }
}
