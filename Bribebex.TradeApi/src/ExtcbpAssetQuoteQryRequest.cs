using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 基金报价查询请求
    /// </summary>
    public class ExtcbpAssetQuoteQryRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExtcbpAssetQuoteQryRequest(IUser user)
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
        /// <summary> 账户类型(Z) </summary>
        public char AccountType { get; set; }

    } 
}
