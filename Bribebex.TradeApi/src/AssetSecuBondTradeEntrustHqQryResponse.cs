/*
 * Holds the fields of a bond trade entrust quotation query reply: exchange, order and seat
 * identifiers, security code and name, price, quantity, direction, settlement terms, investor and
 * counterparty details, channel and sequence numbers, and fill data. The class keeps no state of
 * its own. Every getter calls the base class GetValue and every setter calls SetValue, each
 * passing a lambda that names the property being defined. The empty constructor adds nothing to
 * the construction done by Response.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 债券交易委托行情查询应答
    /// </summary>
    public class AssetSecuBondTradeEntrustHqQryResponse : Response
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public AssetSecuBondTradeEntrustHqQryResponse()
        {

		}
	
        /// <summary>
        /// 交易所类型
        /// </summary>>
        public string ExchangeType
        {
            // The lambda is the only argument the getter passes, so it is what tells the base
            // class which member is being read. The getter and setter of a pair must therefore
            // name the same property, and every pair in this class follows that pattern.
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 委托编号
        /// </summary
        public int OrderNo
        {
            // OrderNo is a 32-bit signed int, so order numbers above 2,147,483,647 cannot be held.
            // The amount, date, channel and sequence properties below share that range.
            get { return GetValue(() => OrderNo); }
            set { SetValue(() => OrderNo, value); }
        }

		/// <summary>
		/// 席位编号
		/// </summary
		public string SeatNo
		{
			get { return GetValue(() => SeatNo); }
			set { SetValue(() => SeatNo, value); }
		}

		/// <summary>
		/// 委托行情类型
		/// </summary
		public string EntrustHqType
		{
			get { return GetValue(() => EntrustHqType); }
			set { SetValue(() => EntrustHqType, value); }
		}
		
		/// <summary>
		/// 证券代码
		/// </summary
		public string StockCode
		{
			get { return GetValue(() => StockCode); }
			set { SetValue(() => StockCode, value); }
		}
		
		/// <summary>
		/// 证券名称
		/// </summary
		public string StockName
		{
			get { return GetValue(() => StockName); }
			set { SetValue(() => StockName, value); }
		}
		
		/// <summary>
		/// 委托价格
		/// </summary
		public double EntrustPrice
		{
			// EntrustPrice is a binary double, so a price such as 100.1 is stored only
			// approximately. The bid price bounds in BondBidBookInfoQryResponse are decimal, and
			// moving a value between the two types needs an explicit cast.
			get { return GetValue(() => EntrustPrice); }
			set { SetValue(() => EntrustPrice, value); }
		}

		/// <summary>
		/// 委托数量
		/// </summary
		public int EntrustAmount
		{
			get { return GetValue(() => EntrustAmount); }
			set { SetValue(() => EntrustAmount, value); }
		}
		
		/// <summary>
		/// 买卖方向
		/// </summary
		public char EntrustBS
		{
			// EntrustBS is held as a single char, unlike the string-typed code fields around it,
			// so a multi-character direction code cannot be assigned here.
			get { return GetValue(() => EntrustBS); }
			set { SetValue(() => EntrustBS, value); }
		}
		
		/// <summary>
		/// 申报时间
		/// </summary
		public string ReportTime
		{
			get { return GetValue(() => ReportTime); }
			set { SetValue(() => ReportTime, value); }
		}

		/// <summary>
		/// 备注
		/// </summary
		public string Remark
		{
			get { return GetValue(() => Remark); }
			set { SetValue(() => Remark, value); }
		}
		
		/// <summary>
		/// 结算方式
		/// </summary
		public string SettleType
		{
			get { return GetValue(() => SettleType); }
			set { SetValue(() => SettleType, value); }
		}

		/// <summary>
		/// 结算周期
		/// </summary
		public string SettlePeriod
		{
			get { return GetValue(() => SettlePeriod); }
			set { SetValue(() => SettlePeriod, value); }
		}
		
		/// <summary>
		/// 报价编号
		/// </summary
		public string QuoteId
		{
			get { return GetValue(() => QuoteId); }
			set { SetValue(() => QuoteId, value); }
		}
		
		
		/// <summary>
		/// 机构账户
		/// </summary
		public string AgencyNo
		{
			get { return GetValue(() => AgencyNo); }
			set { SetValue(() => AgencyNo, value); }
		}
		
		/// <summary>
		/// 债券投资者类型
		/// </summary
		public string BondInvestorType
		{
			get { return GetValue(() => BondInvestorType); }
			set { SetValue(() => BondInvestorType, value); }
		}
		
		/// <summary>
		/// 债券投资者账户
		/// </summary
		public string BondInvestorId
		{
			get { return GetValue(() => BondInvestorId); }
			set { SetValue(() => BondInvestorId, value); }
		}
		
		/// <summary>
		/// 债券投资者名称
		/// </summary
		public string BondInvestorName
		{
			get { return GetValue(() => BondInvestorName); }
			set { SetValue(() => BondInvestorName, value); }
		}
		
		/// <summary>
		/// 对手方投资者名称
		/// </summary
		public string BrpInvestorName
		{
			get { return GetValue(() => BrpInvestorName); }
			set { SetValue(() => BrpInvestorName, value); }
		}
		
		/// <summary>
		/// 交易员代码
		/// </summary
		public string TraderId
		{
			get { return GetValue(() => TraderId); }
			set { SetValue(() => TraderId, value); }
		}
		
		/// <summary>
		/// 定位串
		/// </summary
		public string PositionStr
		{
			get { return GetValue(() => PositionStr); }
			set { SetValue(() => PositionStr, value); }
		}
		
		/// <summary>
		/// 初始化日期
		/// </summary
		public int InitDate
		{
			// InitDate is an int rather than a DateTime, so this property does no calendar check
			// before handing the value to SetValue.
			get { return GetValue(() => InitDate); }
			set { SetValue(() => InitDate, value); }
		}
		
		/// <summary>
		/// 通道号
		/// </summary
		public int ChannelNo
		{
			get { return GetValue(() => ChannelNo); }
			set { SetValue(() => ChannelNo, value); }
		}
		
		/// <summary>
		/// 委托记录序号
		/// </summary
		public int ApplAeqNum
		{
			get { return GetValue(() => ApplAeqNum); }
			set { SetValue(() => ApplAeqNum, value); }
		}
		
		/// <summary>
		/// 委托属性
		/// </summary
		public string EntrustProp
		{
			get { return GetValue(() => EntrustProp); }
			set { SetValue(() => EntrustProp, value); }
		}
		
		/// <summary>
		/// 成交价格
		/// </summary
		public double BusinessPrice
		{
			// BusinessPrice has the same double type as EntrustPrice, so the order price and the
			// fill price can be compared or subtracted without conversion.
			get { return GetValue(() => BusinessPrice); }
			set { SetValue(() => BusinessPrice, value); }
		}
		
		/// <summary>
		/// 已成交量
		/// </summary
		public int BusinessAmount
		{
			// BusinessAmount has the same int type as EntrustAmount and MinDealAmount, so
			// arithmetic among the three stays in int.
			get { return GetValue(() => BusinessAmount); }
			set { SetValue(() => BusinessAmount, value); }
		}
		
		/// <summary>
		/// 最小成交数量
		/// </summary
		public int MinDealAmount
		{
			get { return GetValue(() => MinDealAmount); }
			set { SetValue(() => MinDealAmount, value); }
		}
	}
}
