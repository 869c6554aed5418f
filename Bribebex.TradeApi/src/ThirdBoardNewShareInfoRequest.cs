namespace Bribebex.TradeApi
{
    /// <summary>
    /// 三板新股申购信息请求
    /// </summary>
    public class ThirdBoardNewShareInfoRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public ThirdBoardNewShareInfoRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// A plain string that is passed through without parsing and starts null.
        /// </summary>
        private string enStbtransStatus;
        /// <summary>
        /// 标志
        /// </summary>
        public string EnStbtransStatus { get { return enStbtransStatus; } set { enStbtransStatus = value; } }


    }
}
