namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货订阅交易回调
    /// </summary>
    public class FutuSubscribeRequest : FutuRequest
    {
        /// <summary>
        /// IssueType defaults to 0, which the comment below lists as all message types. So leaving
        /// it unset subscribes to everything.
        /// </summary>
        public FutuSubscribeRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 订阅推送的消息类型: 0-all 1-order 2-deal 3-position
        /// </summary>
        public int IssueType { get; set; }
    }
}
