/*
 * Holds one period as integer begin and end times.
 */
namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 交易时间段
    /// </summary>
    public class TradeTimePeriod
    {
        public int BeginTime { get; set; }

        public int EndTime { get; set; }
    }
}
