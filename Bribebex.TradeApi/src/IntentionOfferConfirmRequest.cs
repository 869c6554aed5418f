/*
 * Answers a margin-trading intention offer: account, seat, order id and business id identify the
 * offer, and AgreeFlag carries the reply. Values are only stored for the IUser-bound Request base,
 * with no checks.
 */
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 融资融券意向报价确认请求
    /// </summary>
    public class IntentionOfferConfirmRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntentionOfferConfirmRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        ///  股东账户
        /// </summary>
        public string StockAccount
        {
            get;
            set;
        }
        /// <summary>
        /// 席位编号
        /// </summary>
        public string SeatNo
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
        /// <summary>
        /// 业务编号
        /// </summary>
        public string BusinessId
        {
            get;
            set;
        }
        /// <summary>
        /// 同意标志
        /// </summary>
        public char AgreeFlag
        {
            // AgreeFlag is a char, so left unset it holds '\0'.
            get;
            set;
        }
        /// <summary>
        /// RequestNum is a string here but an int in the contract query request.
        /// </summary>
        public string RequestNum { get; set; }
        public int ExchangeType { get; set; }
        public string StockCode { get; set; }
        public string TradeType { get; set; }
        public string OrderSide { get; set; }
    }
}
