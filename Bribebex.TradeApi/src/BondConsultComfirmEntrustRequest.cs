using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request that confirms a negotiated bond order; it repeats the order's own fields so each
    /// side of the trade can be matched against the original.
    /// </summary>
    public class BondConsultComfirmEntrustRequest: Request
    {
        /// <summary>
        /// The user is only handed to the Request base; nothing here is filled in, so every field
        /// starts as null, zero or the null character until the caller sets it.
        /// </summary>
        public BondConsultComfirmEntrustRequest(IUser user) : base(user)
        {
        }
        /// <summary>
        /// 交易所类型 1上交所2深交所
        /// </summary>
        public string ExchangeType
        {
            get; set;
        }

        /// <summary>
        /// 股东账户
        /// </summary>
        public string StockAccount
        {
            get; set;
        }

        /// <summary>
        /// 行号
        /// </summary>
        public string BrpInvestorName
        {
            get; set;
        }

        /// <summary>
        /// 交易员代码
        /// </summary>
        public string TraderId
        {
            get; set;
        }

        /// <summary>
        /// ExecId has no description of its own; it sits beside TraderId and TradeId, which share
        /// one description, so check which one the receiver reads before setting it.
        /// </summary>
        public string ExecId
        {
            get; set;
        }

        /// <summary>
        /// 申报类型
        /// </summary>
        public char TradeReportType
        {
            // Single-character codes such as this and EntrustBs default to the null character, not
            // a space, when left unset.
            get; set;
        }

        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get; set;
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get; set;
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            // EntrustPrice is a double, so decimal prices may not be held exactly; round it to the
            // exchange's price step before sending.
            get; set;
        }

        /// <summary>
        /// 买卖标志
        /// </summary>
        public char EntrustBs
        {
            get; set;
        }

        /// <summary>
        /// 机构代码
        /// </summary>
        public string AgencyNo
        {
            get; set;
        }

        /// <summary>
        /// 投资者代码
        /// </summary>
        public string BondInvestorId
        {
            get; set;
        }

        /// <summary>
        /// 投资者类型
        /// </summary>
        public string BondInvestorType
        {
            get; set;
        }

        /// <summary>
        /// 对手交易员代码
        /// </summary>
        public string OppoTraderId
        {
            get; set;
        }

        /// <summary>
        /// 对手方机构代码
        /// </summary>
        public string OppoAgency
        {
            get; set;
        }

        /// <summary>
        /// 对手方投资者代码
        /// </summary>
        public string OppoBondInvestorId
        {
            get; set;
        }

        /// <summary>
        /// 对手方投资者类型
        /// </summary>
        public string OppoBondInvestorType
        {
            get; set;
        }

        /// <summary>
        /// 直接参与者代码(会议号)
        /// </summary>
        public string CbpConferId
        {
            // CbpConferId and QuoteNo both point back to the earlier negotiation and should match
            // the values used when the order was placed.
            get; set;
        }

        /// <summary>
        /// 交易员代码
        /// </summary>
        public string TradeId
        {
            get; set;
        }

        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo
        {
            get; set;
        }


    }
}
