namespace Bribebex.TradeApi
{
    /// <summary>
    /// 限制信息查询
    /// 客户专用账户划拨证券情况的查询
    /// 每次请求最大记录条数
    /// </summary>
    public class LimitInfoQryRequest: Request
    {
        /// <summary>
        /// Paged query: PositionStr is where the next page starts and RequestNum caps the rows
        /// returned per call.
        /// </summary>
        public LimitInfoQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr {get;set;}

        /// <summary>
        /// 请求数量
        /// </summary>
        public int RequestNum {get;set;}

    }
}
