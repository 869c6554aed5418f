
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Hong Kong historical deal query. StartDate and EndDate are ints, and DeliverType is a single
    /// character.
    /// </summary>
    public class HKHisDealQryRequest : Request
    {
        /// <summary>
        /// 起始日期
        /// </summary>
        public int StartDate { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public int EndDate { get; set; }

        /// <summary>
        /// 头寸段请求串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求数
        /// </summary>
        public int RequestNum { get; set; }

        /// <summary>
        /// 交割标志
        /// </summary>
        public char DeliverType { get; set; }

        /// <summary>
        /// The base Request receives the user, so results are scoped to that login.
        /// </summary>
        public HKHisDealQryRequest(IUser user) : base(user)
		{
		}


    }
}
