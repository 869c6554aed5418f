namespace Bribebex.TradeApi
{
    /// <summary>
    /// 终端配置查询请求
    /// </summary>
    public class TerminalConfigQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public TerminalConfigQryRequest(IUser user) : base(user)
        {
        }

    }
}
