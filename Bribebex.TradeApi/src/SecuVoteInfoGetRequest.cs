using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Meeting list for one date. InitDate is an int, so unset it is 0. PositionStr starts as null,
    /// so the caller sets the first-request zero.
    /// </summary>
    public class SecuVoteInfoGetRequest : Request
    {
        public SecuVoteInfoGetRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 公司代码/会议公司的代码，8位，需经券商确认
        /// </summary>
        public string CompanyCode { get;set; }
        /// <summary>
        /// 会议编号/上交所、深交所和金信互联网系统为6位,数字
        /// </summary>
        public string MeetingSeq { get;set; }
        /// <summary>
        /// 交易所类型/S：金信互联网系统,H:上海，E:深圳
        /// </summary>
        public string ExchangeType { get;set; }
        /// <summary>
        /// 查询日期/ 查询会议日期,为空时，查询最近一天会议列表
        /// </summary>
        public int InitDate { get;set; }
        /// <summary>
        /// 本次请求的记录数，若未填（或为空）或大于1000，则返回1000行；
        /// </summary>
        public int RequestNum { get;set; }
        /// <summary>
        /// 业务定位串/首次发送请求时填零，超时未返回或错误时返回，
        /// </summary>
        public string PositionStr { get;set; }
    }
}
