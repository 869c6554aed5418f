
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Paged contract flow query; CompactType picks financing or securities-lending contracts.
    /// </summary>
    public class MarginCompactFlowQryRequest : Request
    {
        /// <summary>
        /// The query runs under the given user's account.
        /// </summary>
        public MarginCompactFlowQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get; set; }

        /// <summary>
        /// 合约类别（0、融资合约1、融券合约）
        /// </summary>
        public char CompactType { get; set; }
    }
}
