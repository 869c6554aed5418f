namespace Bribebex.TradeApi
{
    /// <summary>
    /// 终端公告查询请求
    /// </summary>
    public class TerminalNoticeQryRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public TerminalNoticeQryRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 无用户信息构造方法
        /// </summary>
        public TerminalNoticeQryRequest() : base(null)
        {
        }

        /// <summary>
        /// A char field whose default is '\0' until set, since neither constructor assigns it.
        /// </summary>
        private char noticePublishType;
        /// <summary>
        /// 公告发布类型
        /// </summary>
        public char NoticePublishType { get { return noticePublishType; } set { noticePublishType = value; } }


    }
}
