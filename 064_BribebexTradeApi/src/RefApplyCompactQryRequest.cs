using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 可申请合约查询请求类
    /// </summary>
    public class RefApplyCompactQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user">用户</param>
        public RefApplyCompactQryRequest(IUser user):base(user){}
    }
}
