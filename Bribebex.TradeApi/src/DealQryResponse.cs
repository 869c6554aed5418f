/*
 * Carries one record of trade results as a property bag with no logic of its own: order and fill
 * identifiers, stock and account codes, price, quantity, amount and fee, and raw codes alongside
 * their display text. Properties come in two kinds. Most read and write through the BindableBase
 * GetValue and SetValue helpers, passing a lambda that names the property itself.
 * EntrustReference, the *Trans texts and the later option, repurchase and export fields read and
 * write plain private fields instead. Nothing validates or derives one value from another, so a
 * caller constructs an empty instance and assigns each property it has.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// Implements IDealQryResponse and IResponse, so code typed to either interface can take this
	/// object. Every public property here has a public setter, so any holder of a reference can
	/// change any value.
	/// </summary>
	public class DealQryResponse : BindableBase, IDealQryResponse, IResponse
	{
		/// <summary>
		/// Each backing field below belongs to exactly one field-backed property. Until that
		/// property's setter is called, a field reads null, 0 or '\0'.
		/// </summary>
		private string entrustReference;

		/// <summary>
		/// The display-text fields (this one and the three after it) are held apart from their raw
		/// codes. EntrustProp, EntrustType, ExchangeType and EntrustBS are stored through SetValue
		/// instead, so setting a code never refreshes its text, and the reverse is also true.
		/// </summary>
		private string entrustPropTrans;

		private string entrustTypeTrans;

		private string exchangeTypeTrans;

		private string entrustBSTrans;

		/// <summary>
		/// EntrustOC and EntrustOCTrans are both plain fields, but they are still two independent
		/// values. Assigning one leaves the other as it was.
		/// </summary>
		private string entrustOC;

		private string entrustOCTrans;

		private string coveredFlag;

		private string coveredFlagTrans;

		private string hedgeType;

		/// <summary>
		/// fexMinVolume, assetProp and repurchaseDate are value types, so an instance that was
		/// never assigned reads 0 or '\0' here, never null.
		/// </summary>
		private int fexMinVolume;

		private char assetProp;

		private int repurchaseDate;

		private string schemeCode;

		private string exportTime;

		private string hashValue;

		private string compoFlag;

		/// <summary>
		/// 申报序号
		/// </summary>
		public int SerialNo
		{
			// The getter passes the lambda () => SerialNo to the base class, not a value. Invoking
			// that lambda would call this same getter again, so it only identifies the property.
			// Every GetValue/SetValue property below follows this pattern, and each lambda must
			// name its own property or reads and writes will land on another one.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => SerialNo); }
			// NoInlining, here and on every accessor below, tells the JIT to keep each get and set
			// as a real method call rather than folding it into the caller.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => SerialNo, value); }
		}

		/// <summary>
		/// 业务日期
		/// </summary>
		public int Date
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => Date); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => Date, value); }
		}

		/// <summary>
		/// 交易市场编码
		/// </summary>
		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => ExchangeType); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => ExchangeType, value); }
		}

		/// <summary>
		/// 资金账号
		/// </summary>
		public string FundAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => FundAccount); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => FundAccount, value); }
		}

		/// <summary>
		/// 客户名称
		/// </summary>
		public string ClientName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => ClientName); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => ClientName, value); }
		}

		/// <summary>
		/// 股东账号
		/// </summary>
		public string StockAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => StockAccount); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => StockAccount, value); }
		}

		/// <summary>
		/// 股票代码
		/// </summary>
		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => StockCode); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => StockCode, value); }
		}

		/// <summary>
		/// 委托方向
		/// </summary>
		public char EntrustBS
		{
			// EntrustBS is a single char, while its display form EntrustBSTrans is a string in a
			// plain field. The two are stored in different places and never sync.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<char>(() => EntrustBS); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => EntrustBS, value); }
		}

		/// <summary>
		/// 成交价格
		/// </summary>
		public double BusinessPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<double>(() => BusinessPrice); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessPrice, value); }
		}

		/// <summary>
		/// 成交数量
		/// </summary>
		public int BusinessAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => BusinessAmount); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessAmount, value); }
		}

		/// <summary>
		/// BusinessTime and BusinessTimes, further down, are two separate int values whose names
		/// differ by one letter. Setting one does not touch the other, so check which one a caller
		/// means.
		/// </summary>
		public int BusinessTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => BusinessTime); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessTime, value); }
		}

		/// <summary>
		/// 实时类型
		/// </summary>
		public char RealType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<char>(() => RealType); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => RealType, value); }
		}

		/// <summary>
		/// 实时状态
		/// </summary>
		public char RealStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<char>(() => RealStatus); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => RealStatus, value); }
		}

		/// <summary>
		/// 成交序号
		/// </summary>
		public int BusinessTimes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => BusinessTimes); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessTimes, value); }
		}

		/// <summary>
		/// 委托序号
		/// </summary>
		public string EntrustNo
		{
			// EntrustNo is a string, while the related ReportNo and SerialNo are ints. Their
			// values are not converted or compared with each other anywhere here.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => EntrustNo); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => EntrustNo, value); }
		}

		/// <summary>
		/// 合同金额
		/// </summary>
		public double BusinessBalance
		{
			// Nothing here derives BusinessBalance from BusinessPrice times BusinessAmount. With
			// price 10.5 and amount 200, it holds whatever was assigned, not 2100, unless the
			// producer set 2100. BusinessFare is likewise stored as given.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<double>(() => BusinessBalance); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessBalance, value); }
		}

		/// <summary>
		/// 成交费用
		/// </summary>
		public double BusinessFare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<double>(() => BusinessFare); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessFare, value); }
		}

		/// <summary>
		/// 股票名称
		/// </summary>
		public string StockName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => StockName); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => StockName, value); }
		}

		/// <summary>
		/// 申报合同序号
		/// </summary>
		public int ReportNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => ReportNo); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => ReportNo, value); }
		}

		/// <summary>
		/// 委托属性
		/// </summary>
		public string EntrustProp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => EntrustProp); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => EntrustProp, value); }
		}

		/// <summary>
		/// 成交编号
		/// </summary>
		public int BusinessNo
		{
			// BusinessNo is an int, while BusinessId is a string. Each keeps its own value, and
			// neither is filled from the other.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => BusinessNo); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessNo, value); }
		}

		/// <summary>
		/// 对应股份以"|"分隔
		/// </summary>
		public string PositionStr
		{
			// Holds the whole joined string as one value. No splitting happens in this class, so
			// any reader that needs the separate parts must split on "|" itself.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => PositionStr); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => PositionStr, value); }
		}

		/// <summary>
		/// 报单编号
		/// </summary>
		public string OrderId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => OrderId); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => OrderId, value); }
		}

		/// <summary>
		/// 原报单编号
		/// </summary>
		public string OrigOrderId
		{
			// OrigOrderId is kept independently of OrderId. No link between the two is checked or
			// maintained here.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => OrigOrderId); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => OrigOrderId, value); }
		}

		/// <summary>
		/// 交易所合同编码/成交编号
		/// </summary>
		public string BusinessId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => BusinessId); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessId, value); }
		}

		/// <summary>
		/// 成交份数
		/// </summary>
		public int BusinessCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => BusinessCount); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => BusinessCount, value); }
		}

		/// <summary>
		/// 初始日期
		/// </summary>
		public int InitDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<int>(() => InitDate); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => InitDate, value); }
		}

		/// <summary>
		/// 委托类型
		/// </summary>
		public char EntrustType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<char>(() => EntrustType); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => EntrustType, value); }
		}

		/// <summary>
		/// 委托引用
		/// </summary>
		public string EntrustReference
		{
			// Unlike the properties above, this one reads and writes entrustReference directly and
			// never calls SetValue. Whatever the base class does inside SetValue therefore does
			// not happen when this value changes. The same holds for every field-backed property
			// from here to the end.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustReference;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustReference = value;
			}
		}

		/// <summary>
		/// 产品编码
		/// </summary>
		public string AccountCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => AccountCode); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => AccountCode, value); }
		}

		/// <summary>
		/// 资产账号
		/// </summary>
		public string AssetNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetValue<string>(() => AssetNo); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetValue(() => AssetNo, value); }
		}

		/// <summary>
		/// 委托属性 - 翻译器
		/// </summary>
		public string EntrustPropTrans
		{
			// Stored as given. It is not computed from EntrustProp, so it can be null even when
			// EntrustProp is set.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustPropTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustPropTrans = value;
			}
		}

		/// <summary>
		/// 委托类型 - 翻译器
		/// </summary>
		public string EntrustTypeTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustTypeTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustTypeTrans = value;
			}
		}

		/// <summary>
		/// 交易市场编码 - 翻译器
		/// </summary>
		public string ExchangeTypeTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exchangeTypeTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exchangeTypeTrans = value;
			}
		}

		/// <summary>
		/// 委托方向 - 翻译器
		/// </summary>
		public string EntrustBSTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustBSTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustBSTrans = value;
			}
		}

		/// <summary>
		/// 开平仓方向
		/// </summary>
		public string EntrustOC
		{
			// EntrustOC is a string code, unlike the char EntrustBS and EntrustType. Any
			// comparison with it must use strings, not chars.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustOC;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustOC = value;
			}
		}

		/// <summary>
		/// 开平仓方向 - 翻译器
		/// </summary>
		public string EntrustOCTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.entrustOCTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.entrustOCTrans = value;
			}
		}

		/// <summary>
		/// 备兑标记
		/// </summary>
		public string CoveredFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.coveredFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.coveredFlag = value;
			}
		}

		/// <summary>
		/// 备兑标记 - 翻译器
		/// </summary>
		public string CoveredFlagTrans
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.coveredFlagTrans;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.coveredFlagTrans = value;
			}
		}

		/// <summary>
		/// 对冲类型
		/// </summary>
		public string HedgeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.hedgeType;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.hedgeType = value;
			}
		}

		/// <summary>
		/// 期转股最低转股数量
		/// </summary>
		public int FexMinVolume
		{
			// No range check is applied, so 0 or a negative count is accepted and returned
			// unchanged.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.fexMinVolume;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.fexMinVolume = value;
			}
		}

		/// <summary>
		/// 资产属性
		/// </summary>
		public char AssetProp
		{
			// assetProp is a char field that bypasses SetValue. An unset instance returns '\0'.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.assetProp;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.assetProp = value;
			}
		}

		/// <summary>
		/// 回购最晚购回日
		/// </summary>
		public int RepurchaseDate
		{
			// Kept as a plain int with no date parsing or validation. An instance never assigned
			// reads 0.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.repurchaseDate;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.repurchaseDate = value;
			}
		}

		/// <summary>
		/// 方案编码
		/// </summary>
		public string SchemeCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.schemeCode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.schemeCode = value;
			}
		}

		/// <summary>
		/// 导出时间
		/// </summary>
		public string ExportTime
		{
			// ExportTime is a string, unlike the int BusinessTime. Its text is stored exactly as
			// supplied, with no parsing.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exportTime;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exportTime = value;
			}
		}

		/// <summary>
		/// 哈希值
		/// </summary>
		public string HashValue
		{
			// Stored as supplied. Nothing in this class computes the hash or compares it against
			// the other properties.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.hashValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.hashValue = value;
			}
		}

		/// <summary>
		/// 备兑成功标记
		/// </summary>
		public string CompoFlag
		{
			// CompoFlag is independent of CoveredFlag and CoveredFlagTrans. Setting any one of the
			// three leaves the others unchanged.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.compoFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.compoFlag = value;
			}
		}

		/// <summary>
		/// The constructor does nothing, so every field-backed property starts at null, 0 or '\0'.
		/// Values arrive only through the setters after construction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DealQryResponse()
		{
		}
	}
}
