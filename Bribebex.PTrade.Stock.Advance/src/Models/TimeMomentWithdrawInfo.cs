/*
 * A plain record describing one order to withdraw: the user and user type, order number and time,
 * market, operation flag and status. It has no logic and no binding support.
 */
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class TimeMomentWithdrawInfo
    {
        public User User { get; set; }
        /// <summary>
        /// 委托日期+委托时间
        /// </summary>
        public long EntrustTime { get; set; }
        /// <summary>
        /// 委托号
        /// </summary>
        public string EntrustNo { get; set; }
        /// <summary>
        /// 交易市场
        /// </summary>
        public string ExchangeType { get; set; }
        /// <summary>
        /// 操作标志
        /// </summary>
        public string EntrustPrpo { get; set; }

        public char EntrustStatus { get; set; }
        public UserType UserType { get; set; }

        /// <summary>
        /// IsWithdrawing is a flag carried alongside EntrustStatus; nothing in this type sets or
        /// checks it.
        /// </summary>
        public bool IsWithdrawing { get; set; }
    }
}
