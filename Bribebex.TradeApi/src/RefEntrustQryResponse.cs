using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	///     请求查询参考类债券委托的响应
	/// </summary>
	public class RefEntrustQryResponse : BindableBase, IResponse
	{
		/// <summary>
		/// 报价是否被选中(查看报价的委托单先会分组，然后会根据这个打勾，查看对应的数量是多少)
		/// </summary>
		public bool IsChecked
		{
			get
			{
				// The getter and setter name the property through a lambda, so a rename carries
				// the key along and changes nothing stored. Keep both lambdas pointing at the same
				// property, or reads and writes will use different values.
				return GetValue(() => IsChecked);
			}
			set
			{
				// This flag is list selection state for grouping quotes and counting their
				// amounts. Setting it goes through SetValue so ticked rows can update the user
				// interface.
				SetValue(() => IsChecked, value);
			}
		}

		/// <summary>
		///     委托日期8位YYYYMMDD
		/// </summary>
		public int InitDate
		{
			get
			{
				// An 8-digit YYYYMMDD value fits easily in an int. Comparing two dates as plain
				// integers keeps calendar order because the year comes first.
				return GetValue(() => InitDate);
			}
			set
			{
				SetValue(() => InitDate, value);
			}
		}

		/// <summary>
		///     委托编号（一个委托提交成功后服务器返回的唯一编号，以供后续的查询、撤单）
		/// </summary>
		public string EntrustNo
		{
			get
			{
				// Later queries and cancels identify the order by this number. Keep it as a string
				// so leading zeros and non-digit characters survive.
				return GetValue(() => EntrustNo);
			}
			set
			{
				SetValue(() => EntrustNo, value);
			}
		}

		/// <summary>
		///     原委托编号
		/// </summary>
		public string OrigEntrustNo
		{
			get
			{
				// This refers back to the EntrustNo of another order, in the same string form.
				return GetValue(() => OrigEntrustNo);
			}
			set
			{
				SetValue(() => OrigEntrustNo, value);
			}
		}

		/// <summary>
		///     当前日期
		/// </summary>
		public int CurrDate
		{
			get
			{
				// This date is in the same integer form as InitDate. It is a separate value, so do
				// not assume the two are equal.
				return GetValue(() => CurrDate);
			}
			set
			{
				SetValue(() => CurrDate, value);
			}
		}

		/// <summary>
		///     当前时间HHMMSSmmm
		/// </summary>
		public int CurrTime
		{
			get
			{
				// HHMMSSmmm is stored as an int, so the leading zero is lost. For example,
				// 93015250 means 09:30:15.250. Pad the value to 9 digits before splitting it into
				// parts. The largest value, 235959999, is well below int.MaxValue.
				return GetValue(() => CurrTime);
			}
			set
			{
				SetValue(() => CurrTime, value);
			}
		}

		/// <summary>
		///     资金账号
		/// </summary>
		public string FundAccount
		{
			get
			{
				return GetValue(() => FundAccount);
			}
			set
			{
				SetValue(() => FundAccount, value);
			}
		}

		/// <summary>
		///     交易所代码
		/// </summary>
		public string ExchangeType
		{
			get
			{
				return GetValue(() => ExchangeType);
			}
			set
			{
				SetValue(() => ExchangeType, value);
			}
		}

		/// <summary>
		///     对应交易所的股东账号
		/// </summary>
		public string StockAccount
		{
			get
			{
				return GetValue(() => StockAccount);
			}
			set
			{
				SetValue(() => StockAccount, value);
			}
		}

		/// <summary>
		///     证券类型
		/// </summary>
		public string StockType
		{
			get
			{
				return GetValue(() => StockType);
			}
			set
			{
				SetValue(() => StockType, value);
			}
		}

		/// <summary>
		///     证券代码
		/// </summary>
		public string StockCode
		{
			get
			{
				return GetValue(() => StockCode);
			}
			set
			{
				SetValue(() => StockCode, value);
			}
		}

		/// <summary>
		///     证券名称
		/// </summary>
		public string StockName
		{
			get
			{
				return GetValue(() => StockName);
			}
			set
			{
				SetValue(() => StockName, value);
			}
		}

		/// <summary>
		///     回购代码
		/// </summary>
		public string RefbusiCode
		{
			get
			{
				return GetValue(() => RefbusiCode);
			}
			set
			{
				SetValue(() => RefbusiCode, value);
			}
		}

		/// <summary>
		///     匿名报价间接成交对手方唯一编号
		/// </summary>
		public string CbpconferID
		{
			get
			{
				return GetValue(() => CbpconferID);
			}
			set
			{
				SetValue(() => CbpconferID, value);
			}
		}

		/// <summary>
		///     委托数量(现券：股；债券：张；基金：基金份额)
		/// </summary>
		public int EntrustAmount
		{
			get
			{
				// The unit depends on the security type (shares, bonds or fund units). Compare it
				// with WithdrawAmount and BusinessAmount only within the same row.
				return GetValue(() => EntrustAmount);
			}
			set
			{
				SetValue(() => EntrustAmount, value);
			}
		}

		/// <summary>
		///     货币类型
		/// </summary>
		public string MoneyType
		{
			get
			{
				return GetValue(() => MoneyType);
			}
			set
			{
				SetValue(() => MoneyType, value);
			}
		}

		/// <summary>
		///     委托金额
		/// </summary>
		public double EntrustBalance
		{
			get
			{
				return GetValue(() => EntrustBalance);
			}
			set
			{
				// Money amounts are doubles, so sums of many rows may pick up rounding error.
				// Round them before comparing or showing.
				SetValue(() => EntrustBalance, value);
			}
		}

		/// <summary>
		///     已撤数量
		/// </summary>
		public int WithdrawAmount
		{
			get
			{
				return GetValue(() => WithdrawAmount);
			}
			set
			{
				SetValue(() => WithdrawAmount, value);
			}
		}

		/// <summary>
		///     成交数量
		/// </summary>
		public int BusinessAmount
		{
			get
			{
				return GetValue(() => BusinessAmount);
			}
			set
			{
				SetValue(() => BusinessAmount, value);
			}
		}

		/// <summary>
		///     成交金额
		/// </summary>
		public double BusinessBalance
		{
			get
			{
				return GetValue(() => BusinessBalance);
			}
			set
			{
				SetValue(() => BusinessBalance, value);
			}
		}

		/// <summary>
		///     备用标志
		///    0：成功备用，1：成功非备用，2：申报备用，3：申报非备用，4：申报回执，5：成交回报，6：订单录入，7：可撤回备用订单
		/// </summary>
		public char ReserveFlag
		{
			get
			{
				// This is a char code, not a number. Compare it with '0' through '7' rather than
				// with 0 through 7.
				return GetValue(() => ReserveFlag);
			}
			set
			{
				SetValue(() => ReserveFlag, value);
			}
		}

		/// <summary>
		///     D 在当场结算 R 逆回购 N 不定期回购
		/// </summary>
		public string EnRefTerm
		{
			get
			{
				// This holds a letter code (D, R or N). RefTerm holds the number of days
				// separately.
				return GetValue(() => EnRefTerm);
			}
			set
			{
				SetValue(() => EnRefTerm, value);
			}
		}

		/// <summary>
		///     天数
		/// </summary>
		public int RefTerm
		{
			get
			{
				// A number of days. Read it together with EnRefTerm.
				return GetValue(() => RefTerm);
			}
			set
			{
				SetValue(() => RefTerm, value);
			}
		}

		/// <summary>
		///     成交状态
		/// </summary>
		public string RefEntrustStatus
		{
			get
			{
				return GetValue(() => RefEntrustStatus);
			}
			set
			{
				SetValue(() => RefEntrustStatus, value);
			}
		}

		/// <summary>
		///     回购协议CD串
		/// </summary>
		public string AgreementId
		{
			get
			{
				return GetValue(() => AgreementId);
			}
			set
			{
				SetValue(() => AgreementId, value);
			}
		}

		/// <summary>
		///     头寸串
		/// </summary>
		public string PositionStr
		{
			get
			{
				return GetValue(() => PositionStr);
			}
			set
			{
				SetValue(() => PositionStr, value);
			}
		}

		/// <summary>
		///     流通标志
		/// </summary>
		public char ShdcCirculateType
		{
			get
			{
				// This is a single-character code. When the value is unset, a char takes its
				// default, the null character, rather than a space.
				return GetValue(() => ShdcCirculateType);
			}
			set
			{
				SetValue(() => ShdcCirculateType, value);
			}
		}

		/// <summary>
		///     证券属性
		/// </summary>
		public string StockProperty
		{
			get
			{
				return GetValue(() => StockProperty);
			}
			set
			{
				SetValue(() => StockProperty, value);
			}
		}

		/// <summary>
		///     对手方席位号（匿名报价id）
		/// </summary>
		public string OppoSeatNo
		{
			get
			{
				// This holds the counterparty seat number or anonymous quote ID as text. Compare
				// it with CbpconferID only as a string.
				return GetValue(() => OppoSeatNo);
			}
			set
			{
				SetValue(() => OppoSeatNo, value);
			}
		}

		/// <summary>
		///     撤单原因
		/// </summary>
		public string CancelInfo { get; set; }

		/// <summary>
		///     委托属性
		/// </summary>
		public string EntrustProp { get; set; }

		/// <summary>
		///     委托状态转译
		/// </summary>
		public string EntrustStatusTrans { get; set; }

		/// <summary>
		///     委托属性转译
		/// </summary>
		public string EntrustPropTrans { get; set; }

		/// <summary>
		///     委托类型转译
		/// </summary>
		public string EntrustTypeTrans { get; set; }

		/// <summary>
		///     委托类型
		/// </summary>
		public string EntrustType { get; set; }

		/// <summary>
		///     委托价格,超短期回购:0 短期回购：利率(1.3 = 1.3%)
		/// </summary>
		public double EntrustPrice { get; set; }

		/// <summary>
		///     成交价格
		/// </summary>
		public double BusinessPrice { get; set; }

		/// <summary>
		///     交易所代码转译
		/// </summary>
		public string ExchangeTypeTrans { get; set; }

		/// <summary>
		///     委托买卖方向
		/// </summary>
		public string EntrustBS { get; set; }

		/// <summary>
		///     委托买卖方向转译
		/// </summary>
		public string EntrustBSTrans { get; set; }

		/// <summary>
		///     开平标志
		/// </summary>
		public string EntrustOC { get; set; }

		/// <summary>
		///     开平标志转译
		/// </summary>
		public string EntrustOCTrans { get; set; }

		/// <summary>
		///     备兑标志
		/// </summary>
		public string CoveredFlag { get; set; }

		/// <summary>
		///     备兑标志转译
		/// </summary>
		public string CoveredFlagTrans { get; set; }

		/// <summary>
		///     套保标志
		/// </summary>
		public string HedgeType { get; set; }

		/// <summary>
		///     质押券规模对应正回购交易质押券数量不小于***张/份(万)
		/// </summary>
		public int FexMinVolume { get; set; }

		/// <summary>
		///     报价方向
		/// </summary>
		public string OfferType { get; set; }

		/// <summary>
		///     资产性质
		/// </summary>
		public char AssetProp { get; set; }

		/// <summary>
		///     资金归集性
		/// </summary>
		public string CashGroupProp { get; set; }

		/// <summary>
		///     多空标志（黄金max报文增加）
		/// 0：多；1：空
		/// </summary>
		public int OrderSide { get; set; }

		/// <summary>
		///     合约ID（黄金max报文增加）
		/// 目前都不填，只有亚式期权单子需要填
		/// </summary>
		public string ContractId { get; set; }

		/// <summary>
		///     外部系统报价编号（黄金max报文增加）
		/// </summary>
		public string QuoteNo { get; set; }

		/// <summary>
		///     资产账户（不允许为空）
		/// </summary>
		public string AccountCode { get; set; }

		/// <summary>
		///     资产组合（不允许为空）
		/// </summary>
		public string SchemeCode { get; set; }

		/// <summary>
		///     导出时间（格式：16:35:42）
		/// </summary>
		public string ExportTime { get; set; }

		/// <summary>
		///     上传批次号
		/// 当天有效，格式：YYYYMMDD
		/// 例：20170902为第一批次，20170903为第二批次，依次类推
		/// </summary>
		public string BatchNo { get; set; }

		/// <summary>
		///     委托时间HHMMSSmmm
		/// </summary>
		public int CreateTime { get; set; }

		/// <summary>
		///     结算方式见交易所代码和结算方式对应表
		/// </summary>
		public string SettleWay { get; set; }

		/// <summary>
		///     对手交易员号
		/// </summary>
		public string OppoTraderId { get; set; }

		/// <summary>
		///     对手投资者号
		/// </summary>
		public string OppoBondInvestorId { get; set; }

		/// <summary>
		///     成交双边申报类型
		///    -1代表不使用双边申报模式，同以前一样
		///     0代表交易双方均需要双边申报
		///     1代表当前的客户端是双边申报的卖出一方
		///     2代表当前的客户端是双边申报的买入一方
		/// </summary>
		public string TradeReportType { get; set; }

		/// <summary>
		///     构建生成标志
		///    0:构建回购未生成；
		///    1:构建回购已生成；
		///    构建委托状态为：0-部成，3-未成，7-已成
		/// </summary>
		public string CompoFlag { get; set; }
		public System.Collections.Generic.List<RefEntrustRecord> RefEntrustRecordObj { get { return GetValue(() => RefEntrustRecordObj); } set { SetValue(() => RefEntrustRecordObj, value); } }
	}
}
