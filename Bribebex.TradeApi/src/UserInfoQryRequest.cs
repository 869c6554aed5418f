namespace Bribebex.TradeApi
{
    /// <summary>
    /// 用户信息查询请求
    /// </summary>
    public class UserInfoQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public UserInfoQryRequest(IUser user) : base(user)
        {
        }

    }
}
