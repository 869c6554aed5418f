/*
 * Identifies an intention extension to cancel by stockholder account and order id, plus seat,
 * batch number, security and original business code, all stored unchecked for the IUser-bound
 * Request base.
 */
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向展期撤销请求
    /// </summary>
    public class IntentionExtendWithdrawRequest: Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntentionExtendWithdrawRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get;
            set;
        }
        /// <summary>
        /// 委托编号
        /// </summary>
        public string OrderId
        {
            get;
            set;
        }
        public string SeatNo { get; set; }
        /// <summary>
        /// BatchNo and ExchangeType are ints, so they read 0 when not set.
        /// </summary>
        public int BatchNo { get; set; }
        public string StockCode { get; set; }
        public int ExchangeType { get; set; }
        public string OriginalBusinessCode { get; set; }
    }
}
