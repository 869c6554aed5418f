using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Lists motions for a meeting. An unset RequestNum stays 0. PositionStr starts null, so the
    /// caller sets the zero a first request needs.
    /// </summary>
    public class SecuVoteListRequest : Request
    {
        public SecuVoteListRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 议案内容
        /// </summary>
        public double VoteMotion { get;set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get;set; }
        /// <summary>
        /// 会议编号 上交所、深交所和金信互联网系统为6位,数字
        /// </summary>
        public string MeetingSeq { get;set; }
        /// <summary>
        /// 交易所类型/E：深圳,H：上海,S：申报系统
        /// </summary>
        public string ExchangeType { get;set; }
        /// <summary>
        /// 本次请求的记录数，若未填（或为空）或大于1000，则返回1000行；
        /// </summary>
        public int RequestNum { get;set; }
        /// <summary>
        /// 业务定位串/首次发送请求时填零
        /// </summary>
        public string PositionStr { get;set; }
    }
}
