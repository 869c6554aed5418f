/*
 * Bundles a broker number, stock account and two passwords into a request that hands the given
 * user to the base Request constructor.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 算法端向交易后台同步密码
    /// </summary>
    public class AlgoBusSyncPasswordRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AlgoBusSyncPasswordRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// All four properties stay null until a caller sets them, because the constructor fills
        /// none of them.
        /// </summary>
        public string BrokerNo { get; set; }
        public string BusiPassword { get; set; }
        public string StockAccount { get; set; }
        public string TradePassword { get; set; }
    }
}
