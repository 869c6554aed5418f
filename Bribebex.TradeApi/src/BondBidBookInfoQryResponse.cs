/*
 * Holds the fields of a bond bid-book detail query reply: agency account, exchange, security, bid
 * identifier and trade date, quantities, deal way, anonymity flag, investor type, price bounds,
 * quote status, remark, entrust status and settlement terms. Each accessor forwards to the base
 * class GetValue or SetValue with a lambda naming the property itself. No state lives in this
 * class, and the constructor at the end adds no setup.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券意向详情查询应答。
    /// </summary>
    public class BondBidBookInfoQryResponse : Response
    {
        /// <summary>
        /// 机构账户。
        /// </summary>
        public string AgencyNo
        {
            // As in every pair here, the getter and setter name the same property in their
            // lambdas. That lambda is the only thing identifying the member to the base class, so
            // both sides must match.
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        /// <summary>
        /// 交易所类型。
        /// </summary
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 标的证券代码。
        /// </summary
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 标的证券名称。
        /// </summary
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 意向编号。
        /// </summary
        public string BidId
        {
            get { return GetValue(() => BidId); }
            set { SetValue(() => BidId, value); }
        }

        /// <summary>
        /// 意向交易日期。
        /// </summary
        public int BidTradeDate
        {
            // BidTradeDate is a plain int, so this property performs no date validation before the
            // value reaches SetValue.
            get { return GetValue(() => BidTradeDate); }
            set { SetValue(() => BidTradeDate, value); }
        }

        /// <summary>
        /// 意向数量。
        /// </summary
        public int BidPreAmount
        {
            // BidPreAmount and MinDealAmount are both 32-bit ints, so the two quantities can be
            // compared directly.
            get { return GetValue(() => BidPreAmount); }
            set { SetValue(() => BidPreAmount, value); }
        }

        /// <summary>
        /// 最小成交量。
        /// </summary
        public int MinDealAmount
        {
            get { return GetValue(() => MinDealAmount); }
            set { SetValue(() => MinDealAmount, value); }
        }

        /// <summary>
        /// 意向成交方式。
        /// </summary
        public string BidDealWay
        {
            get { return GetValue(() => BidDealWay); }
            set { SetValue(() => BidDealWay, value); }
        }

        /// <summary>
        /// 匿名标志。
        /// </summary
        public char AnonymousFlag
        {
            // AnonymousFlag is a single char, not a bool, so any character can be assigned and
            // this property does not restrict it to two values.
            get { return GetValue(() => AnonymousFlag); }
            set { SetValue(() => AnonymousFlag, value); }
        }

        /// <summary>
        /// 债券投资者类型。
        /// </summary
        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        /// <summary>
        /// 意向价格上限。
        /// </summary
        public decimal UpPrice
        {
            // UpPrice is decimal, a base-10 type that holds a value like 100.1 exactly. The
            // entrust and fill prices in AssetSecuBondTradeEntrustHqQryResponse are double, and
            // converting between them needs an explicit cast.
            get { return GetValue(() => UpPrice); }
            set { SetValue(() => UpPrice, value); }
        }

        /// <summary>
        /// 意向价格下限。
        /// </summary
        public decimal DownPrice
        {
            // DownPrice is set independently of UpPrice, and nothing in these accessors checks
            // that DownPrice does not exceed UpPrice.
            get { return GetValue(() => DownPrice); }
            set { SetValue(() => DownPrice, value); }
        }

        /// <summary>
        /// 意向行情状态。
        /// </summary
        public char BidHqStatus
        {
            // BidHqStatus is a single char, while EntrustStatus below is a string, so the two
            // status codes cannot be compared without conversion.
            get { return GetValue(() => BidHqStatus); }
            set { SetValue(() => BidHqStatus, value); }
        }

        /// <summary>
        /// 备注。
        /// </summary
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 委托状态。
        /// </summary
        public string EntrustStatus
        {
            get { return GetValue(() => EntrustStatus); }
            set { SetValue(() => EntrustStatus, value); }
        }

        /// <summary>
        /// 结算方式。
        /// </summary
        public string SettleType
        {
            get { return GetValue(() => SettleType); }
            set { SetValue(() => SettleType, value); }
        }

        /// <summary>
        /// 结算周期。
        /// </summary
        public string SettlePeriod
        {
            // SettlePeriod is a string like SettleType, so this property applies no numeric range
            // to the period.
            get { return GetValue(() => SettlePeriod); }
            set { SetValue(() => SettlePeriod, value); }
        }

        /// <summary>
        /// 构造方法。
        /// </summary>
        public BondBidBookInfoQryResponse()
        {
        }
    }
}
