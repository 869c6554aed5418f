namespace Bribebex.TradeApi
{
    /// <summary>
    /// 策略菜单请求
    /// </summary>
    public class StratetgyMallMenuRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public StratetgyMallMenuRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// Independent of MarkStrategyType; neither is set by the constructor.
        /// </summary>
        private string queryFlag;
        /// <summary>
        /// 查询标志
        /// </summary>
        public string QueryFlag { get { return queryFlag; } set { queryFlag = value; } }

        /// <summary>
        /// A char that defaults to '\0' when unset.
        /// </summary>
        private char markStrategyType;
        /// <summary>
        /// 标记策略类型
        /// </summary>
        public char MarkStrategyType { get { return markStrategyType; } set { markStrategyType = value; } }


    }
}
