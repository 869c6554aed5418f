/*
 * A plain data holder for one snapshot, pairing a data time with three amount figures; it has no
 * logic or validation.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 炸板回封每日排单信息
    /// </summary>
    public class ChaseLimitUpTwoSnapshotCacheInfo
    {
        /// <summary>
        /// 数据时间
        /// </summary>
        public DateTime DataTime { get; set; }
        public decimal TotalAmount { get; set; }
        public long ClosureAmount { get; set; }
        public double ClosureBalance { get; set; }
    }
}
