
/*
 * Holds a user-bound query request: a position string and a row count for paging, plus an
 * EnStbtransStatus string.
 */
namespace Bribebex.TradeApi
{
    public class BondImpawnQryRequest : Request
    {
        public BondImpawnQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 请求行数
        /// </summary>
        public int RequestNum { get; set; }
        public string EnStbtransStatus { get; set; }
    }
}
