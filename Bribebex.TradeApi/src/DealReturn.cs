namespace Bribebex.TradeApi
{
	/// <summary>
	/// 普通委托回报返回值
	/// </summary>
	public class DealReturn : IDealReturn
	{
		#region 【IDealReturn接口属性】
		/// <summary>当地交易日期(证券交易日期)</summary>
		public int InitDate { get; set; }

		/// <summary>平台委托号(证券对照的PT委托号)</summary>
		public int PTEntrustNo { get; set; }

		/// <summary>交易所合同号（交易所合同编号）</summary>
		public string EntrustNo { get; set; }

		/// <summary>委托留水</summary>
		public int BatchNo { get; set; }

		/// <summary>分支机构编码(营业部代码)</summary>
		public int BranchNo { get; set; }

		/// <summary>资金账户编号</summary>
		public string FundAccount { get; set; }

		/// <summary>交易类别(表示购买场所)</summary>
		public string ExchangeType { get; set; }

		/// <summary>股票代号</summary>
		public string StockCode { get; set; }

		/// <summary>股票名称</summary>
		public string StockName { get; set; }

		/// <summary>交易品种(表示证券类型)</summary>
		public string StockType { get; set; }

		/// <summary>买卖类别(表示买卖方向)</summary>
		public char EntrustBS { get; set; }

		/// <summary>委托数量</summary>
		public int EntrustAmount { get; set; }

		/// <summary>委托价格</summary>
		public double EntrustPrice { get; set; }

		/// <summary>委托类别</summary>
		public char EntrustType { get; set; }

		/// <summary>委托属性(对应为平台的委托属性)</summary>
		public string EntrustProp { get; set; }

		/// <summary>委托状态</summary>
		public char EntrustStatus { get; set; }

		/// <summary>成交数量</summary>
		public int BusinessAmount { get; set; }

		/// <summary>成交价格</summary>
		public double BusinessPrice { get; set; }

		/// <summary>成交金额</summary>
		public double BusinessBalance { get; set; }

		/// <summary>成交编号(这里成交编号为交易所的返回数据)</summary>
		public string BusinessId { get; set; }

		/// <summary>成交时间</summary>
		public int BusinessTime { get; set; }

		/// <summary>实时唯一值</summary>
		public char RealType { get; set; }

		/// <summary>实时数量状态</summary>
		public char RealStatus { get; set; }

		/// <summary>拒绝原因(废单原因)</summary>
		public string CancelInfo { get; set; }

		/// <summary>委托客户号(券商下单客户号)</summary>
		public string ClientId { get; set; }

		/// <summary>股东账号(交易账户)</summary>
		public string StockAccount { get; set; }
		
		/// <summary>外部编码</summary>
		public string ExternCode { get; set; }
		
		/// <summary>申报排队序号</summary>
		public int ReportNo { get; set; }
		
		/// <summary>申报时间：上海定义为申报时间，深圳定义为交易时间</summary>
		public int ReportTime { get; set; }
		
		/// <summary>交易所合同编号</summary>
		public string OrderId { get; set; }
		
		/// <summary>交易所原合同编号</summary>
		public string OrigOrderId { get; set; }
		
		/// <summary>撤单序号</summary>
		public string WithdrawNo { get; set; }
		
		/// <summary>账户编码</summary>
		public string AccountCode { get; set; }
		
		/// <summary>虚拟组合号</summary>
		public string CombiNo { get; set; }
		
		/// <summary>清算交收日期，买入就是交收日，卖出就是清算日期，只有在损坏处理时为日初交收</summary>
		public int DateBack { get; set; }
		
		/// <summary>资产属性：0：投机；1：套保；2-9：预留给股商读取一般用户不需要这个字段；默认投机</summary>
		public char AssetProp { get; set; }
		
		/// <summary>引用：报单引用表示兼报单引用；与FENTRUSTNO的区别是它是一个引用填入而fEntrustNo是当地委托号，可供客户透传使用</summary>
		public string EntrustReference { get; set; }
		
		/// <summary>委托方向：0：报单；1：撤单；默认报单</summary>
		public string EntrustDirection { get; set; }
		
		/// <summary>方案代码：主站预留给极速股商看穿极速股商自己设置的下单方式的方式，如极速股商以股商下单替代最优五档撤改则主站保存极速股商方案代码到此字段，以便极速股商看穿这种操作，方便股商排查风控问题；一般用户不需要此字段（少于32字节）</summary>
		public string SchemeCode { get; set; }
		
		/// <summary>报价号：历史遗留的字段，主要用于期权做市商席位标识，一般用户串空</summary>
		public string QuoteNo { get; set; }
		
		/// <summary>行情指纹：下单的行情指纹，上海为委托行情快照校验位WTHQKZWLZW6，深圳为买卖一档15位处理结果的密文RTHQZW，该字段用于与交易所进行下单校验，主站存储一份以便查询</summary>
		public string HashValue { get; set; }
		#endregion
	}
}
