using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Meeting query narrowed by whichever of CompanyCode and ExchangeType are set. InitDate and
    /// RequestNum stay 0 when unset. PositionStr starts null, so the caller sets the first-request
    /// zero.
    /// </summary>
    public class SecuVoteInfoRequest : Request
    {
        public SecuVoteInfoRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 公司代码如果只输入了公司代码，只查询此公司的所有会议如果输入了交易所类型，查询此交易所的所有会议如果公司代码和交易所都输入了，查询某个交易所下某个公司的会议如果公司代码和交易所都没输入，则查询全部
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
