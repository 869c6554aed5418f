using Newtonsoft.Json;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 查询算法策略成交信息
	/// </summary>
	public class QueryAlgoDealResponse : BindableBase, IResponse
	{
		/// <summary>
		/// 资金账户
		/// </summary>
		public string FundAccount
		{
			// Values go through BindableBase's GetValue/SetValue keyed by the property expression,
			// so renaming a property changes the key; the getter and setter here must name the
			// same property.
			get { return GetValue(() => FundAccount); }
			set { SetValue(() => FundAccount, value); }
		}

		/// <summary>
		/// 资产属性
		/// </summary>
		public char AssetProp
		{
			// A char property reads as '\0' until it is set, so an unset asset property cannot be
			// told apart from a real value by null checks.
			get { return GetValue(() => AssetProp); }
			set { SetValue(() => AssetProp, value); }
		}

		/// <summary>
		/// 成交日期(trade_date)
		/// </summary>
		public int DealDate
		{
			// Held as an int, so a date arrives as a plain number and any zero or leading digits
			// depend on how the response was filled.
			get { return GetValue(() => DealDate); }
			set { SetValue(() => DealDate, value); }
		}

		/// <summary>
		/// 成交时间
		/// </summary>
		public int DealTime
		{
			// Held as an int, like DealDate; leading zeros of the time are not kept in the number.
			get { return GetValue(() => DealTime); }
			set { SetValue(() => DealTime, value); }
		}


		/// <summary>
		/// 成交编号
		/// (business_id)
		/// </summary>
		public string DealNo
		{
			get { return GetValue(() => DealNo); }
			set { SetValue(() => DealNo, value); }
		}

		/// <summary>
		/// 委托编号(business_id)
		/// </summary>
		public string EntrustNo
		{
			get { return GetValue(() => EntrustNo); }
			set { SetValue(() => EntrustNo, value); }
		}



		/// <summary>
		/// 委托编号类
        /// 交易所返回的委托编号  example： 1000 
		/// </summary>
		public string EntrustNoS
		{
			get { return GetValue(() => EntrustNoS); }
			set { SetValue(() => EntrustNoS, value); }
		}



		/// <summary>
		/// 市场序号
		/// </summary>
		public string MarketNo
		{
			get { return GetValue(() => MarketNo); }
			set { SetValue(() => MarketNo, value); }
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
		/// 委托方向(business_direction)
		/// 委托方向  1 { 买入 } 2 { 卖出 }
		/// </summary>
		public string EntrustDirection
		{
			// Kept as text rather than a number, so comparisons against "1" or "2" must be string
			// comparisons.
			get { return GetValue(() => EntrustDirection); }
			set { SetValue(() => EntrustDirection, value); }
		}




		/// <summary>
		/// 成交数量(business_amount)
		/// </summary>
		public double DealAmount
		{
			// Quantities and prices are doubles, so sums of many fills can carry rounding error;
			// compare with a tolerance rather than equality.
			get { return GetValue(() => DealAmount); }
			set { SetValue(() => DealAmount, value); }
		}



		/// <summary>
		/// 剩余数量
		/// </summary>
		public double DealBalance
		{
			get { return GetValue(() => DealBalance); }
			set { SetValue(() => DealBalance, value); }
		}


		/// <summary>
		/// 成交价格(business_price)
		/// </summary>
		public double DealPrice
		{
			get { return GetValue(() => DealPrice); }
			set { SetValue(() => DealPrice, value); }
		}


		/// <summary>
		/// 总费用
		/// </summary>
		public double TotalFee
		{
			get { return GetValue(() => TotalFee); }
			set { SetValue(() => TotalFee, value); }
		}


		/// <summary>
		/// 方案编号
		/// </summary>
		public long SchemeCode
		{
			// SchemeCode is a long while StrategyId is an int; keep these widths when mapping from
			// the response so large codes are not truncated.
			get { return GetValue(() => SchemeCode); }
			set { SetValue(() => SchemeCode, value); }
		}


		/// <summary>
		/// 策略实例id
		/// </summary>
		public int StrategyId
		{
			get { return GetValue(() => StrategyId); }
			set { SetValue(() => StrategyId, value); }
		}


		/// <summary>
		/// 策略名称
		/// </summary>
		public string StrategyName
		{
			// Only the properties above this point raise change notifications; the auto-properties
			// below do not, so bound screens will not refresh when they change after binding.
			get { return GetValue(() => StrategyName); }
			set { SetValue(() => StrategyName, value); }
		}




		/// <summary>
		///  [委托特征]
		/// </summary>
		/// 1 正常 2 质押入库 3 托管入库 4 转托管转入  5 转托管转出 A 转回购质押 B 担保品划转 C 红利转股 D 红股转托管 Z 红股撤销
		public string EntrustPropTrans { get; set; }



		/// <summary>
		/// [委托类别]
		/// </summary>
		/// 0 拆分委托 1 母单委托 2 子单委托 
		public string EntrustTypeTrans { get; set; }

		/// <summary>
		/// 统型业务类型
		/// </summary>
		/// 1 股票买入 2 股票卖出 3申购 4 赎回 9 债券现券买卖 A 质押式回购交易 B 买断式回购交易 C 债券协议交易 
		public string ExchangeTypeTrans { get; set; }




		/// <summary>
		/// 委托买卖方向(string)
		/// </summary>
		/// D 买入 S 卖出
		public string EntrustBSTrans { get; set; }


		/// <summary>
		/// 委托开平标志
		/// </summary>
		/// [dict type="EntrustOC"]{"2":"平仓","1":"开仓","": "不适用"}[/dict]
		public string EntrustOC { get; set; }


		/// <summary>
		/// 委托开平标志(翻译)
		/// </summary>
		/// [dict type="EntrustOC"]{"2":"平仓","1":"开仓","": "不适用"}[/dict]
		public string EntrustOCTrans { get; set; }


		/// <summary>
		/// [备兑开平]
		/// </summary>
		/// 0 非备兑开平 1 备兑开仓 2 备兑平仓
		public string CoveredFlag { get; set; }



		/// <summary>
		/// [备兑开平]
		/// </summary>
		/// 0 非备兑开平 1 备兑开仓 2 备兑平仓
		public string CoveredFlagTrans { get; set; }


		/// <summary>
		/// [投机保值标志]
		/// </summary>
		/// 1 投机 2 套保 3 套利
		public string HedgeType { get; set; }


		/// <summary>
		/// 手续费最低数量
		/// </summary>
		public int FexMinVolume { get; set; }


		/// <summary>
		/// 回购截止日期
		/// </summary>
		public int RepurchaseDate { get; set; }


		/// <summary>
		/// 客户订单编号
		/// </summary>
		public string AccountCode { get; set; }



		/// <summary>
		/// 委托特征(文本描述)
		/// </summary>
		public string EntrustProp { get; set; }



		/// <summary>
		/// 委托类别(文本描述)
		/// </summary>
		public string EntrustType { get; set; }




		/// <summary>
		/// 构造函数
		/// </summary>
		public QueryAlgoDealResponse()
		{
		}
	}
}
