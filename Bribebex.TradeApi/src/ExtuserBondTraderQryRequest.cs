
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Bond trader lookup request. DefaultTraderFlag is a char, so it carries a single flag
    /// character rather than a string.
    /// </summary>
    public class ExtuserBondTraderQryRequest : Request
    {
        /// <summary>
        /// 操作员代码
        /// </summary>
        public string AgencyNo { get; set; }

        /// <summary>
        /// 交易员统一代码
        /// </summary>
        public string TraderId { get; set; }

        /// <summary>
        /// 默认操作员标志
        /// </summary>
        public char DefaultTraderFlag { get; set; }

        /// <summary>
        /// 头寸段请求串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }



        /// <summary>
        /// The user is passed to the base Request, which ties every lookup to the logged-in
        /// session.
        /// </summary>
        public ExtuserBondTraderQryRequest(IUser user) : base(user)
		{
		}


    }
}
