namespace Bribebex.TradeApi
{
    /// <summary>
    /// 终端公告确认请求
    /// </summary>
    public class TerminalNoticeConfirmRequest : Request
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="user"></param>
        public TerminalNoticeConfirmRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// This date and BullNo are set separately, and neither is required by this class.
        /// </summary>
        private int initDate;
        /// <summary>
        /// 公告日期
        /// </summary>
        public int InitDate { get { return initDate; } set { initDate = value; } }

        /// <summary>
        /// Kept as a string, so leading zeros in the number survive.
        /// </summary>
        private string bullNo;
        /// <summary>
        /// 公告编号
        /// </summary>
        public string BullNo { get { return bullNo; } set { bullNo = value; } }


    }
}
