using System;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 一笔逐笔成交。
    /// </summary>
    public class TickInfo
    {
        public DateTime DateTime { get; set; }
        /// <summary>时间 HHmmssfff</summary>
        public int Time { get; set; }
        public decimal Price { get; set; }
        public decimal TransactionPrice { get { return Price; } }
        public long Amount { get; set; }
        public decimal Balance { get; set; }
        public int Count { get; set; }
        public long Position { get; set; }
        public DealDirection Direction { get; set; }
    }
}
