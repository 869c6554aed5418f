/*
 * Holds one result of a best-counterparty-price query as a set of typed properties on a Response
 * subclass. No property keeps its own backing field. Every getter calls the inherited GetValue and
 * every setter calls the inherited SetValue, each passing a lambda that names the property itself,
 * so storage lives in the base class. The properties cover the order (exchange, number, code,
 * price, amount, direction), investor and trader identity, the quoted bid being hit, and the
 * resulting deal figures. No setter here validates or converts its input.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询对手方最优价格
    /// </summary>
    public class BondBidCbpPriceQryResponse : Response
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType
        {
            // The key argument is a lambda naming the property rather than a string, so a
            // refactoring rename updates it along with the property. The getter and setter must
            // keep naming the same property.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
 
        /// <summary>
        /// 委托序号
        /// </summary>
        public int OrderNo
        {
            // OrderNo is an int, so an order number above int.MaxValue (2147483647) cannot be held
            // here.
            get { return GetValue(() => OrderNo); }
            set { SetValue(() => OrderNo, value); }
        }

        /// <summary>
        /// 通道号
        /// </summary>
        public string ChannelNo
        {
            get { return GetValue(() => ChannelNo); }
            set { SetValue(() => ChannelNo, value); }
        }
       
        /// <summary>
        /// 委托行情类型
        /// </summary>
        public string EntrustHqType
        {
            get { return GetValue(() => EntrustHqType); }
            set { SetValue(() => EntrustHqType, value); }
        }
       
        /// <summary>
        /// 证券代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice
        {
            // EntrustPrice is a double while UpPrice and DownPrice below are decimal. C# has no
            // implicit conversion between the two, so comparing the order price with the
            // counterparty range needs an explicit cast such as (decimal)EntrustPrice.
            get { return GetValue(() => EntrustPrice); }
            set { SetValue(() => EntrustPrice, value); }
        }

        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 委托买卖方向
        /// </summary>
        public char EntrustBS
        {
            // Direction is a single char, so code that fills it from a text field must pick out
            // one character before assigning.
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }
      
        /// <summary>
        /// 委托时间
        /// </summary>
        public int ReportTime
        {
            // ReportTime is stored as a plain int; no conversion to a date or time type happens
            // here, so callers read the raw number.
            get { return GetValue(() => ReportTime); }
            set { SetValue(() => ReportTime, value); }
        }

        /// <summary>
        /// 状态说明
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 结算方式
        /// </summary>
        public string SettleType
        {
            get { return GetValue(() => SettleType); }
            set { SetValue(() => SettleType, value); }
        }
   
        /// <summary>
        /// 结算速度
        /// </summary>
        public string SettlePeriod
        {
            get { return GetValue(() => SettlePeriod); }
            set { SetValue(() => SettlePeriod, value); }
        }

        /// <summary>
        /// 机构代码
        /// </summary>
        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        /// <summary>
        /// 债券投资者类型
        /// </summary>
        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        /// <summary>
        /// 债券投资者代码
        /// </summary>
        public string BondInvestorId
        {
            get { return GetValue(() => BondInvestorId); }
            set { SetValue(() => BondInvestorId, value); }
        }

        /// <summary>
        /// 债券投资者名称
        /// </summary>
        public string BondInvestorName
        {
            get { return GetValue(() => BondInvestorName); }
            set { SetValue(() => BondInvestorName, value); }
        }


        /// <summary>
        /// 经纪人投资者名称
        /// </summary>
        public string BrpInvestorName
        {
            get { return GetValue(() => BrpInvestorName); }
            set { SetValue(() => BrpInvestorName, value); }
        }

        /// <summary>
        /// 交易员代码
        /// </summary>

        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }

        /// <summary>
        /// 交易员账户id,
        /// </summary>
        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
       
        /// <summary>
        /// 被点击报价的BID编号
        /// </summary>
        public string BidId
        {
            get { return GetValue(() => BidId); }
            set { SetValue(() => BidId, value); }
        }

        /// <summary>
        /// BID交易方式
        /// </summary>
        public string BidTransType
        {
            get { return GetValue(() => BidTransType); }
            set { SetValue(() => BidTransType, value); }
        }

        /// <summary>
        /// 买入报价的报价方式   1--意向询价  2--限价交易方式  3--点选交易方式
        /// </summary>
        public string BidDealWay
        {
            // BidDealWay is a string, so the codes listed above must be compared as text, for
            // example "2" rather than the number 2.
            get { return GetValue(() => BidDealWay); }
            set { SetValue(() => BidDealWay, value); }
        }
    
        /// <summary>
        /// 最高报价，对方所有价位的最高价格 
        /// </summary>
        public decimal UpPrice
        {
            // UpPrice and DownPrice are both decimal, so their difference is exact. For an upper
            // price of 100.25 and a lower price of 99.75, UpPrice - DownPrice gives 0.50 with no
            // binary rounding.
            get { return GetValue(() => UpPrice); }
            set { SetValue(() => UpPrice, value); }
        }
    
        /// <summary>
        /// 最低报价，对方所有价位的最低价格
        /// </summary>
        public decimal DownPrice
        {
            get { return GetValue(() => DownPrice); }
            set { SetValue(() => DownPrice, value); }
        }

        /// <summary>
        /// 最小成交数量
        /// </summary>
        public int MinDealAmount
        {
            // MinDealAmount, EntrustAmount and BusinessAmount are all int, so a check such as
            // BusinessAmount >= MinDealAmount needs no conversion, unlike mixing the price
            // properties.
            get { return GetValue(() => MinDealAmount); }
            set { SetValue(() => MinDealAmount, value); }
        }

        /// <summary>
        /// BID行情状态
        /// </summary>
        public char BidHqStatus
        {
            // BidHqStatus and ExecType below are single chars like EntrustBS, so each carries
            // exactly one code character.
            get { return GetValue(() => BidHqStatus); }
            set { SetValue(() => BidHqStatus, value); }
        }

        /// <summary>
        /// 执行类型
        /// </summary>
        public char ExecType
        {
            get { return GetValue(() => ExecType); }
            set { SetValue(() => ExecType, value); }
        }

        /// <summary>
        /// 点击报价成交价格
        /// </summary>
        public double BusinessPrice
        {
            // BusinessPrice shares the double type of EntrustPrice and MarginPrice, so these three
            // combine without casts. Any arithmetic with UpPrice or DownPrice needs conversion to
            // decimal first.
            get { return GetValue(() => BusinessPrice); }
            set { SetValue(() => BusinessPrice, value); }
        }

        /// <summary>
        /// 点击报价成交数量
        /// </summary>
        public int BusinessAmount
        {
            get { return GetValue(() => BusinessAmount); }
            set { SetValue(() => BusinessAmount, value); }
        }

        /// <summary>
        /// 点击报价单笔保证金价格
        /// </summary>
        public double MarginPrice
        {
            // MarginPrice is a double, so a product with an int amount is computed as double. For
            // example, 1.5 times 200 gives 300.0.
            get { return GetValue(() => MarginPrice); }
            set { SetValue(() => MarginPrice, value); }
        }

    }
}
