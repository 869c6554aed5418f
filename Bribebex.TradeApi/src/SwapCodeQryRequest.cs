namespace Bribebex.TradeApi
{
    /// <summary>
    /// 互换成分券代码查询请求
    /// </summary>
    public class SwapCodeQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public SwapCodeQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// Stays null unless set; no code format is checked.
        /// </summary>
        private string securityCode;
        /// <summary>
        /// 证券代码
        /// </summary>
        public string SecurityCode { get { return securityCode; } set { securityCode = value; } }


    }
}
