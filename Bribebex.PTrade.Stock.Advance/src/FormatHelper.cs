namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// 日期与时间的格式串
    /// </summary>
    public static class FormatHelper
    {
        public const string EightDigitDateFormat = "yyyyMMdd";
        public const string HourMinuteFormat = "HHmm";
    }
}
