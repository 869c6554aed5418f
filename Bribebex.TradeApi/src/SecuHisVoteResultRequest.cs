using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Historical vote results. BeginDate, EndDate and RequestNum are ints, so when not set they
    /// are 0 rather than absent; PositionStr pages onward.
    /// </summary>
    public class SecuHisVoteResultRequest : Request
    {
        public SecuHisVoteResultRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 起始日期/不输入时，系统默认当天前推31日的日期
        /// </summary>
        public int BeginDate { get;set; }
        /// <summary>
        /// 终止日期/不输入时，系统默认当天的日期
        /// </summary>
        public int EndDate { get;set; }
        /// <summary>
        /// 股票代码  为空时，查询全部股票
        /// </summary>
        public string StockCode { get;set; }
        /// <summary>
        /// 会议编号（为空查会议下所有议案，不为空则查当前编号会议）
        /// </summary>
        public string MeetingSeq { get;set; }
        /// <summary>
        /// 交易所类型/E：深圳,H：上海,S：申报系统
        /// </summary>
        public string ExchangeType { get;set; }
        /// <summary>
        /// 本次请求的记录数
        /// </summary>
        public int RequestNum { get;set; }
        /// <summary>
        /// 业务定位串
        /// </summary>
        public string PositionStr { get;set; }
    }
}
