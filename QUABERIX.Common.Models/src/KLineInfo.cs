using System;

namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 一根K线。
    /// </summary>
    public class KLineInfo
    {
        public DateTime DateTime { get; set; }
        /// <summary>日期 yyyyMMdd</summary>
        public int Date { get; set; }
        /// <summary>时间 HHmm</summary>
        public int Time { get; set; }
        public decimal OpenPrice { get; set; }
        public decimal HighPrice { get; set; }
        public decimal LowPrice { get; set; }
        public decimal ClosePrice { get; set; }
        public decimal PreClosePrice { get; set; }
        public decimal UpPrice { get; set; }
        public decimal DownPrice { get; set; }
        public decimal SettlePrice { get; set; }
        /// <summary>成交量</summary>
        public long Amount { get; set; }
        /// <summary>成交额</summary>
        public double Balance { get; set; }
        public decimal TurnoverRatio { get; set; }
    }
}
