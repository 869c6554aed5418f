/*
 * Holds the parameters for a query on shareholder-meeting vote information as plain settable
 * properties on the user-bound Request base. The class does no validation and fills in no
 * defaults.
 */
using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    public class SecuEnVoteInfoGetRequest : Request
    {
        public SecuEnVoteInfoGetRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 公司代码
        /// </summary>
        public string CompanyCode { get;set; }
        /// <summary>
        /// 会议编号（6位,数字）
        /// </summary>
        public string MeetingSeq { get;set; }
        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode { get;set; }
        /// <summary>
        /// 交易所类型/E：深圳,H：上海
        /// </summary>
        public string ExchangeType { get;set; }
        public string StockAccount { get;set; }
        /// <summary>
        /// Left unset, this char holds '\0' rather than any flag letter.
        /// </summary>
        public char StockCheckFlag { get;set; }
        /// <summary>
        /// 本次请求的记录数，若未填（或为空）或大于1000，则返回1000行；若请求的记录数大于1000，可以通过输入PositionStr来查询。
        /// </summary>
        public int RequestNum { get;set; }
        /// <summary>
        /// 业务定位串
        /// </summary>
        public string PositionStr { get;set; }
        /// <summary>
        /// Left unset, this int stays 0, which cannot be told apart from an explicit 0.
        /// </summary>
        public int QueryFlag { get;set; }
    }
}
