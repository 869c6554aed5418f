namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 一个交易时段，时间为 HHmm，分钟为当日零点起的分钟数。
    /// </summary>
    public class TradeSection
    {
        public int OpenTime { get; set; }
        public int CloseTime { get; set; }
        public int OpenMinutes { get; set; }
        public int CloseMinutes { get; set; }
    }
}
