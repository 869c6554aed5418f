/*
 * Names an intention entrust to withdraw by stockholder account, order id, seat, original order id
 * and exchange type, all stored unchecked for the IUser-bound Request base.
 */
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向撤回请求
    /// </summary>
    public class IntentionWithdrawRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntentionWithdrawRequest(IUser user)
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
        public string OriginalOrderId { get; set; }
        public int ExchangeType { get; set; }
        /// <summary>
        /// ValidityTerm is a string here, while the entrust request holds it as an int.
        /// </summary>
        public string ValidityTerm { get; set; }
    }
}
