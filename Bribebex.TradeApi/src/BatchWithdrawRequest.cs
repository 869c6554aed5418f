
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Batch cancellation request. ExchangeTypeStr and EntrustNoStr list one entry per order to
    /// cancel, in matching order, and WithdrawNum gives the count.
    /// </summary>
    public class BatchWithdrawRequest : Request
    {
        /// <summary>
        /// The cancellation is bound to the signed-in user through the base Request.
        /// </summary>
        public BatchWithdrawRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 交易所类型(依次对应委托记录)
        /// </summary>
        public string ExchangeTypeStr { get; set; }

        /// <summary>
        /// 委托个数
        /// </summary>
        public int WithdrawNum { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNoStr { get; set; }

        /// <summary>
        /// 委托属性
        /// </summary>
        public string EntrustPropStr { get; set; }
    }
}
