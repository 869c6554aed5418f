using System;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 分时走势的一点。
    /// </summary>
    public class TrendInfo
    {
        public DateTime DateTime { get; set; }
        /// <summary>时间 HHmm</summary>
        public int Time { get; set; }
        public decimal Price { get; set; }
        public decimal AvgPrice { get; set; }
        public decimal Amount { get; set; }
        public decimal Balance { get; set; }
        public long Position { get; set; }
        public int SharesPerHand { get; set; }
    }
}
