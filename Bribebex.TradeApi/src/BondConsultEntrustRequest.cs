using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Request that places a negotiated bond order, carrying the quote number, both sides' accounts
    /// and investor codes, price, amount, side and settlement speed.
    /// </summary>
    public class BondConsultEntrustRequest: Request
    {
        /// <summary>
        /// The constructor only passes the user to the Request base; no field gets a default, so
        /// strings stay null and numbers stay zero unless set.
        /// </summary>
        public BondConsultEntrustRequest(IUser user) : base(user)
        {
        }
        /// <summary>
        /// 报价编号
        /// </summary>
        public string QuoteNo
        {
            // QuoteNo ties this order to one quote; the confirm request carries the same value so
            // the two can be matched.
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
        /// 交易所类型 1上交所2深交所
        /// </summary>
        public string ExchangeType
        {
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
            // EntrustAmount is an int, so it cannot go below int.MinValue or above int.MaxValue,
            // and zero or negative amounts are not rejected here.
            get; set;
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            // EntrustPrice is a double; binary rounding may turn a price such as 100.1 into a near
            // value, so round before it is serialized.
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
        /// 交易员代码
        /// </summary>
        public string TraderId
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
        /// 行号
        /// </summary>
        public string BrpInvestorName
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
        /// 对手方投资者代码
        /// </summary>
        public string OppoBondInvestorId
        {
            get; set;
        }

        /// <summary>
        /// 直接参与者代码(会议号)
        /// </summary>
        public string CbpConferId
        {
            get; set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get; set;
        }

        /// <summary>
        /// 报价确认标志
        /// </summary>
        public char RegisteSureFlag
        {
            // RegisteSureFlag is a char and defaults to the null character when left unset, as do
            // EntrustBs and other single-character codes.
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
        /// 投资者类型
        /// </summary>
        public string BondInvestorType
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
        /// 对手方投资者类型
        /// </summary>
        public string OppoBondInvestorType
        {
            get; set;
        }

        /// <summary>
        /// 清算速度
        /// </summary>
        public string SettleType
        {
            // SettleType is a free string with no set of allowed values checked here, so any code
            // the exchange does not accept goes out unchanged.
            get; set;
        }
        public char AccountType { get; set; }
        public string EntrustProp { get; set; }
        public string ExtensionFlag { get; set; }
        public string NegotiationFlag { get; set; }
        public string Remark2 { get; set; }
        public string RenewalFlag { get; set; }
    }
}
