namespace Bribebex.TradeApi
{
    /// <summary>
    /// 请求测试
    /// 用来测试系统是否连接成功
    /// </summary>
    public class ChallengeRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChallengeRequest(IUser user)
            : base(user)
        {
        }
        /// <summary>
        /// 请求计算结果
        /// </summary>
        public int ChallengeCodeResult { get; set; }

    }
}
