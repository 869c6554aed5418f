using Newtonsoft.Json;
using System;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 历史委托成交查询响应
	/// </summary>
	public class OptionQryDealResponse : Response
	{
		/// <summary>
		/// 初始化日期
		/// </summary>
		public Int32 InitDate { get; set; }

		/// <summary>
		/// 交易所类型
		/// </summary>
		public String ExchangeType { get; set; }

		/// <summary>
		/// 资金账号
		/// </summary>
		public String FundAccount { get; set; }

		/// <summary>
		/// 期权账号
		/// </summary>
		public String OptionAccount { get; set; }

		/// <summary>
		/// 期权代码
		/// </summary>
		public String OptionCode { get; set; }

		/// <summary>
		/// 合约编码
		/// </summary>
		public String ContractCode { get; set; }

		/// <summary>
		/// 标的股产品代码
		/// </summary>
		public String StockCode { get; set; }

		/// <summary>
		/// 委托买卖标志
		/// </summary>
		public Char EntrustBS { get; set; }

		/// <summary>
		/// 委托开平标志
		/// </summary>
		public Char EntrustOC { get; set; }

		/// <summary>
		/// 备兑标志
		/// </summary>
		public Char CoveredFlag { get; set; }

		/// <summary>
		/// 申报序号
		/// </summary>
		public Int32 ReportNo { get; set; }

		/// <summary>
		/// 委托编码
		/// </summary>
		public String EntrustNo { get; set; }

		/// <summary>
		/// 委托类型
		/// </summary>
		public Char EntrustType { get; set; }

		/// <summary>
		/// 期权名称
		/// </summary>
		public String OptionName
		{
			// Unlike the auto-properties, this value is read from and written through the Response
			// base store, keyed by this property's lambda expression.
			get { return base.GetValue(() => OptionName); }
			set { base.SetValue(() => OptionName, value); }
		}

		/// <summary>
		/// 委托数量
		/// </summary>
		public Int32 EntrustAmount
		{
			// Each property that routes through GetValue and SetValue must pass a lambda naming
			// itself; pointing it at another property would share that property's stored value.
			get { return base.GetValue(() => EntrustAmount); }
			set { base.SetValue(() => EntrustAmount, value); }
		}

		/// <summary>
		/// 委托价格
		/// </summary>
		public Double EntrustPrice
		{
			// The price is held as a Double, so arithmetic on it can pick up binary rounding
			// error.
			get { return base.GetValue(() => EntrustPrice); }
			set { base.SetValue(() => EntrustPrice, value); }
		}

		/// <summary>
		/// 业务编号
		/// </summary>
		public String BusinessId { get; set; }

		/// <summary>
		/// 成交数量
		/// </summary>
		public Int32 BusinessAmount
		{
			// The traded quantity is stored separately from the order quantity; a partly filled
			// order holds a smaller number here than in EntrustAmount.
			get { return base.GetValue(() => BusinessAmount); }
			set { base.SetValue(() => BusinessAmount, value); }
		}

		/// <summary>
		/// 成交价格
		/// </summary>
		public Double BusinessPrice
		{
			// The trade price is also a Double; compare it with a tolerance rather than exact
			// equality.
			get { return base.GetValue(() => BusinessPrice); }
			set { base.SetValue(() => BusinessPrice, value); }
		}

		/// <summary>
		/// 成交已发生金额
		/// </summary>
		public Double BusinessBalance
		{
			// The amount already traded is set from the response as given and is never computed
			// here from price and quantity.
			get { return base.GetValue(() => BusinessBalance); }
			set { base.SetValue(() => BusinessBalance, value); }
		}

		/// <summary>
		/// 成交时间
		/// </summary>
		public Int32 BusinessTime
		{
			// The trade time is an integer, not a DateTime, so any time formatting is up to the
			// caller.
			get { return base.GetValue(() => BusinessTime); }
			set { base.SetValue(() => BusinessTime, value); }
		}

		/// <summary>
		/// 成交类型
		/// </summary>
		public Char RealType { get; set; }

		/// <summary>
		/// 成交异常状态
		/// </summary>
		public Char RealStatus { get; set; }

		/// <summary>
		/// 委托批号
		/// </summary>
		public Int32 BatchNo { get; set; }

		/// <summary>
		/// 委托状态
		/// </summary>
		public Char EntrustStatus { get; set; }

		/// <summary>
		/// 委托属性
		/// </summary>
		public String EntrustProp
		{
			// The order property is kept as a String, while EntrustType and the other flags are
			// single Chars.
			get { return base.GetValue(() => EntrustProp); }
			set { base.SetValue(() => EntrustProp, value); }
		}

		/// <summary>
		/// 申报时间
		/// </summary>
		public Int32 ReportTime
		{
			// The report time is an integer in the same style as BusinessTime.
			get { return base.GetValue(() => ReportTime); }
			set { base.SetValue(() => ReportTime, value); }
		}

		/// <summary>
		/// 撤单信息
		/// </summary>
		public String CancelInfo
		{
			get { return base.GetValue(() => CancelInfo); }
			set { base.SetValue(() => CancelInfo, value); }
		}

		/// <summary>
		/// 客户代码
		/// </summary>
		public String AccountCode
		{
			get { return base.GetValue(() => AccountCode); }
			set { base.SetValue(() => AccountCode, value); }
		}

		/// <summary>
		/// 证券账户内部编码
		/// </summary>
		public String AssetNo
		{
			get { return base.GetValue(() => AssetNo); }
			set { base.SetValue(() => AssetNo, value); }
		}

		/// <summary>
		/// 手续费
		/// </summary>
		public Double TotalFee
		{
			// The fee is a Double through the base store; NoticeInfo on OptionQryEnAmountResponse
			// carries the fee notice as text only.
			get { return base.GetValue(() => TotalFee); }
			set { base.SetValue(() => TotalFee, value); }
		}

		/// <summary>
		/// 委托属性翻译
		/// </summary>
		public String EntrustPropTrans { get; set; }

		/// <summary>
		/// 委托类型翻译
		/// </summary>
		public String EntrustTypeTrans { get; set; }

		/// <summary>
		/// 交易所类型翻译
		/// </summary>
		public String ExchangeTypeTrans { get; set; }

		/// <summary>
		/// 委托买卖标志翻译
		/// </summary>
		public String EntrustBSTrans { get; set; }

		/// <summary>
		/// 委托开平标志翻译
		/// </summary>
		public String EntrustOCTrans { get; set; }

		/// <summary>
		/// 备兑标志翻译
		/// </summary>
		public String CoveredFlagTrans { get; set; }

		/// <summary>
		/// 套保标志
		/// </summary>
		public String HedgeType { get; set; }

		/// <summary>
		/// 最小交易单位
		/// </summary>
		public Int32 FexMinVolume { get; set; }

		/// <summary>
		/// 委托资产属性
		/// </summary>
		public Char AssetProp { get; set; }

		/// <summary>
		/// 回购到期日
		/// </summary>
		public Int32 RepurchaseDate { get; set; }

		/// <summary>
		/// 方案编码
		/// </summary>
		public String SchemeCode { get; set; }

		/// <summary>
		/// 行哈希值
		/// </summary>
		public String HashValue { get; set; }

		/// <summary>
		/// 数据导出时间
		/// </summary>
		public String ExportTime { get; set; }

		/// <summary>
		/// 组合标志
		/// </summary>
		public String CompoFlag { get; set; }

		/// <summary>
		/// 构造函数
		/// </summary>
		public OptionQryDealResponse()
		{ }
	}
}
