using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Basket.Models
{
	/// <summary>
	/// 文件篮子委托
	/// </summary>
	public partial class BasketImportEntrustInfo : BindableBase
	{
		/// <summary>
		/// The three collections are created here so callers can add to them without a null check.
		/// AlgoEntrustNoList and SmartStocks are not created and stay null until they are assigned.
		/// </summary>
		public BasketImportEntrustInfo()
		{
			// This dictionary is marked JsonIgnore, so a serialized copy never carries it. A
			// deserialized object still gets an empty one from this constructor rather than null.
			AlgoEntrustAmountDic = new Dictionary<int, int>();
			StrategyParams=new Dictionary<string, string>();
			SchemeStocks=new List<AlgoSchemeStock>();
		}

		#region 是否为选中状态
		private bool isChecked;

		/// <summary>
		/// The notification is raised on every assignment, even when the value is unchanged. This
		/// pattern is repeated in all the notifying setters in this class.
		/// </summary>
		public bool IsChecked
		{
			get { return isChecked; }
			set { isChecked = value;
				base.OnPropertyChanged("IsChecked");
			}
		}

		#endregion

		#region 委托状态
		private char entrustStatus;

		public char EntrustStatus
		{
			get { return entrustStatus; }
			// The setter raises no change notification, so a view bound to EntrustStatus shows the
			// old value until some other notification makes it re-read.
			set
			{
				entrustStatus = value;
			}
		}

		#endregion

		/// <summary>
		/// 账户
		/// </summary>
		private string fundAccount;

		public string FundAccount
		{
			get { return fundAccount; }
			set
			{
				fundAccount = value;
				base.OnPropertyChanged("FundAccount");
			}
		}

		/// <summary>
		/// 账户类型
		/// </summary>
		private UserType userType;

		public UserType UserType
		{
			get { return userType; }
			// Only the properties whose setters call OnPropertyChanged refresh the trading
			// screens. This one, like the other plain setters and the auto-properties below,
			// changes silently.
			set { userType = value; }
		}
     
		/// <summary>
		/// 股东账户
		/// </summary>
		private string stockAccount;

		public string StockAccount
		{
			get { return stockAccount; }
			set { stockAccount = value; }
		}
		/// <summary>
		/// 证券代码
		/// </summary>
		private string componentCode;

		public string ComponentCode
		{
			get { return componentCode; }
			set { componentCode = value;
				base.OnPropertyChanged("ComponentCode");
			}
		}

		/// <summary>
		/// 证券名称
		/// </summary>
		private string componentName;

		public string ComponentName
		{
			get { return componentName; }
			set { componentName = value; }
		}

		/// <summary>
		/// 买卖方向
		/// </summary>
		private EntrustBsEnum entrustBs;

		/// <summary>
		/// EntrustBs and EntrustBS are separate fields that differ only in the case of the last
		/// letter, and nothing here keeps them in step. Setting one leaves the other unchanged, and
		/// only EntrustBs notifies.
		/// </summary>
		public EntrustBsEnum EntrustBs
		{
			get { return entrustBs; }
			set { entrustBs = value;
				base.OnPropertyChanged("EntrustBs");
			}
		}
		/// <summary>
		/// 买卖方向
		/// </summary>
		private char entrustBS;

		public char EntrustBS
		{
			get { return entrustBS; }
			set { entrustBS = value; }
		}
		/// <summary>
		/// 委托类别
		/// </summary>
		private char entrustType;

		public char EntrustType
		{
			get { return entrustType; }
			set { entrustType = value; }
		}

		/// <summary>
		/// 委托标志
		/// </summary>
		private char entrustOC;

		public char EntrustOC
		{
			get { return entrustOC; }
			set { entrustOC = value; }
		}

		/// <summary>
		/// 委托数量
		/// </summary>
		private double entrustAmount;

		/// <summary>
		/// The quantity is a double here, while WithdrawAmount, BusinessAmount and OrderAmount are
		/// int, so comparing or subtracting them needs a conversion.
		/// </summary>
		public double EntrustAmount
		{
			get { return entrustAmount; }
			set { entrustAmount = value;
				base.OnPropertyChanged("EntrustAmount");
			}
		}

		/// <summary>
		/// 撤单数量
		/// </summary>
		private int withdrawAmount;

		public int WithdrawAmount
		{
			get { return withdrawAmount; }
			set { withdrawAmount = value; }
		}
		/// <summary>
		/// 委托价格
		/// </summary>
		private decimal entrustPrice;

		public decimal EntrustPrice
		{
			get { return entrustPrice; }
			set { entrustPrice = value;
				base.OnPropertyChanged("EntrustPrice");
			}
		}

		/// <summary>
		/// 委托日期
		/// </summary>
		private int createTime;

		public int CreateTime
		{
			get { return createTime; }
			set { createTime = value; }
		}

		/// <summary>
		/// 委托时间
		/// </summary>
		private int entrustTime;

		public int EntrustTime
		{
			get { return entrustTime; }
			set { entrustTime = value; }
		}

		/// <summary>
		/// 交易所代码
		/// </summary>
		private string exchangeType;

		public string ExchangeType
		{
			get { return exchangeType; }
			set { exchangeType = value;
				base.OnPropertyChanged("ExchangeType");
			}
		}

		/// <summary>
		/// 交易所代码
		/// </summary>
		private string exchangeTypeText;

		/// <summary>
		/// This text is set on its own and is not derived from ExchangeType, so the two can
		/// disagree unless the caller sets both.
		/// </summary>
		public string ExchangeTypeText
		{
			get { return exchangeTypeText; }
			set { exchangeTypeText = value;
				base.OnPropertyChanged("ExchangeTypeText");
			}
		}

		/// <summary>
		/// 申报序号
		/// </summary>
		private string entrustNo;

		public string EntrustNo
		{
			get { return entrustNo; }
			set { entrustNo = value;
				base.OnPropertyChanged("EntrustNo");
				// EntrustNoDBF has no field of its own, so this notification is what tells bound
				// views to re-read it. Only EntrustNo raises it, so a view showing the key is not
				// refreshed when FundAccount or EntrustDirection changes afterwards.
				base.OnPropertyChanged("EntrustNoDBF");
			}
		}

		/// <summary>
		/// 报价编号
		/// </summary>
		private string quoteNo;
     
		public string QuoteNo
		{
			get { return quoteNo; }
			set { quoteNo = value;
				base.OnPropertyChanged("QuoteNo");
			}
		}

		/// <summary>
		/// 原报价编号
		/// </summary>
		private string oriQuoteNo;

		public string OriQuoteNo
		{
			get { return oriQuoteNo; }
			set { oriQuoteNo = value; }
		}
		/// <summary>
		/// 性质代码
		/// </summary>
		private string entrustProp;

		public string EntrustProp
		{
			get { return entrustProp; }
			set { entrustProp = value;
				base.OnPropertyChanged("EntrustProp");
			}
		}

		/// <summary>
		/// 性质代码中文
		/// </summary>
		private string entrustPropText;

		public string EntrustPropText
		{
			get { return entrustPropText; }
			set { entrustPropText = value;
				base.OnPropertyChanged("EntrustPropText");
			}
		}
		/// <summary>
		/// 性质代码中文
		/// </summary>
		private string entrustPropPT;

		public string EntrustPropPT
		{
			get { return entrustPropPT; }
			set { entrustPropPT = value; }
		}
		/// <summary>
		/// 轧差经纪商标志
		/// </summary>
		private char coveredFlag;

		public char CoveredFlag
		{
			get { return coveredFlag; }
			set { coveredFlag = value; }
		}

		/// <summary>
		/// 处理结果
		/// </summary>
		private string dealFlag;

		public string DealFlag
		{
			get { return dealFlag; }
			set { dealFlag = value;
				base.OnPropertyChanged("DealFlag");
			}
		}

		/// <summary>
		/// 错误信息[原因描述]
		/// </summary>
		private string entrustErrInfo;

		public string EntrustErrInfo
		{
			get { return entrustErrInfo; }
			set { entrustErrInfo = value;
				base.OnPropertyChanged("EntrustErrInfo");
			}
		}
		/// <summary>
		/// 成交数量
		/// </summary>
		private int businessAmount;

		public int BusinessAmount
		{
			get { return businessAmount; }
			set { businessAmount = value;
				base.OnPropertyChanged("BusinessAmount");
			}
		}

		/// <summary>
		/// 成交均价
		/// </summary>
		private double businessPrice;

		/// <summary>
		/// Unlike BusinessAmount, this setter raises no change notification, so a bound
		/// average-price column does not update on its own.
		/// </summary>
		public double BusinessPrice
		{
			get { return businessPrice; }
			set { businessPrice = value;
			}
		}

		/// <summary>
		/// 未成交数量
		/// </summary>
		private int orderAmount;

		public int OrderAmount
		{
			get { return orderAmount; }
			set { orderAmount = value;
				base.OnPropertyChanged("OrderAmount");
			}
		}

		/// <summary>
		/// 成功比率
		/// </summary>
		private double completePrecent;

		/// <summary>
		/// The value is stored exactly as it is set. Nothing here computes it from BusinessAmount
		/// and EntrustAmount.
		/// </summary>
		public double CompletePrecent
		{
			get { return completePrecent; }
			set { completePrecent = value; base.OnPropertyChanged("CompletePrecent"); }
		}

		#region  意向金字段

		/// <summary>
		/// 联系人
		/// </summary>
		private string relationName;

		public string RelationName
		{
			get { return relationName; }
			set { relationName = value; }
		}

		/// <summary>
		/// 联系人电话
		/// </summary>
		private string relationTel;

		public string RelationTel
		{
			get { return relationTel; }
			set { relationTel = value; }
		}
		#endregion

		#region 远期交易字段  driver_id

		/// <summary>
		/// 交兑号 牌号id
		/// </summary>
		private string cbpconferId;

		public string CbpconferId
		{
			get { return cbpconferId; }
			set { cbpconferId = value; }
		}
		/// <summary>
		/// 交易员
		/// </summary>
		private string traderId;

		public string TraderId
		{
			get { return traderId; }
			set { traderId = value; }
		}
		/// <summary>
		/// 交易单元代码
		/// </summary>
		private string agencyNo;

		public string AgencyNo
		{
			get { return agencyNo; }
			set { agencyNo = value; }
		}
		/// <summary>
		/// 交易单元代码
		/// </summary>
		private string propSeatNo;

		public string PropSeatNo
		{
			get { return propSeatNo; }
			set { propSeatNo = value; }
		}
		/// <summary>
		/// 对手方交易单元代码
		/// </summary>
		private string oppoAgency;

		public string OppoAgency
		{
			get { return oppoAgency; }
			set { oppoAgency = value; }
		}
		/// <summary>
		/// 对手方交易单元名称
		/// </summary>
		private string oppoAgencyName;

		public string OppoAgencyName
		{
			get { return oppoAgencyName; }
			set { oppoAgencyName = value; }
		}

		/// <summary>
		/// 对手方交易员Id
		/// </summary>
		private string oppoTraderId;

		public string OppoTraderId
		{
			get { return oppoTraderId; }
			set { oppoTraderId = value; }
		}


		/// <summary>
		/// 对手方投资者代码
		/// </summary>
		private string oppoBondInvestorId;

		public string OppoBondInvestorId
		{
			get { return oppoBondInvestorId; }
			set { oppoBondInvestorId = value; }
		}


		/// <summary>
		/// 投资者代码
		/// </summary>
		private string bondInvestorId;

		public string BondInvestorId
		{
			get { return bondInvestorId; }
			set { bondInvestorId = value; }
		}


		/// <summary>
		/// 匿名标识
		/// </summary>
		private string anonymousFlag;

		public string AnonymousFlag
		{
			get { return anonymousFlag; }
			set { anonymousFlag = value; }
		}


		/// <summary>
		/// 竞买方式
		/// </summary>
		private string bidDealWay;

		public string BidDealWay
		{
			get { return bidDealWay; }
			set { bidDealWay = value; }
		}


		/// <summary>
		/// 投资者类型
		/// </summary>
		private string bondInvestorType;

		public string BondInvestorType
		{
			get { return bondInvestorType; }
			set { bondInvestorType = value; }
		}


		/// <summary>
		/// 对手方投资者类型
		/// </summary>
		private string oppoBondInvestorType;

		public string OppoBondInvestorType
		{
			get { return oppoBondInvestorType; }
			set { oppoBondInvestorType = value; }
		}


		/// <summary>
		/// 竞买成交日期/起息日
		/// </summary>
		private int bidTradeDate;

		public int BidTradeDate
		{
			get { return bidTradeDate; }
			set { bidTradeDate = value; }
		}


		/// <summary>
		/// 到期时间(8位数字：如20161231)／结算日
		/// </summary>
		private string settlePeriod;

		public string SettlePeriod
		{
			get { return settlePeriod; }
			set { settlePeriod = value; }
		}


		/// <summary>
		/// 处置标志
		/// </summary>
		private int disposalFlag;

		public int DisposalFlag
		{
			get { return disposalFlag; }
			set { disposalFlag = value; }
		}


		/// <summary>
		/// 宽限工作日天数
		/// </summary>
		private int graceDays;

		public int GraceDays
		{
			get { return graceDays; }
			set { graceDays = value; }
		}


		/// <summary>
		/// 批次号
		/// </summary>
		private string batchNum;

		public string BatchNum
		{
			get { return batchNum; }
			set { batchNum = value; }
		}
		#endregion

		/// <summary>
		/// 原核心系统日期
		/// </summary>
		public int OriginalDate { get; set; }
		/// <summary>
		/// 期限
		/// </summary>
		public int RefTerm { get; set; }
		/// <summary>
		///证券性质
		/// </summary>
		public string StockProperty { get; set; }
		/// <summary>
		/// 关联账户 对应F资金账户
		/// </summary>
		public string FundAccountOpt { get; set; }
		/// <summary>
		/// 委托键
		/// </summary>
		public int SerialNo { get; set; }
		/// <summary>
		/// 理论成交价格
		/// </summary>
		public int MaxPriceLevel { get; set; }
		/// <summary>
		/// 成交金额
		/// </summary>
		public double BusinessBalance { get; set; }
		/// <summary>
		/// 委托日期
		/// </summary>
		public int EntrustDate { get; set; }
		/// <summary>
		/// 委托时间
		/// </summary>
		public int OrderTime { get; set; }
		/// <summary>
		/// 现金组标志
		/// </summary>
		public char CashGroupProp { get; set; }
		/// <summary>
		/// 对冲类型
		/// </summary>
		public char HedgeType { get; set; }
		/// <summary>
		/// 执行比例（执行进度=成交数量/委托数量）
		/// </summary>
		public double Progress { get; set; }
		/// <summary>
		/// 交易账号对应钱账号
		/// </summary>
		public string AccountCode { get; set; }
		/// <summary>
		/// 资产单元编号
		/// </summary>
		public string AssetNo { get; set; }

		/// <summary>
		/// 组合编号
		/// </summary>
		public string CombiNo { get; set; }

		/// <summary>
		/// 资产属性
		/// </summary>
		public char AssetProp { get; set; }
		/// <summary>
		/// 委托会员（席位【挂载会员】）
		/// </summary>
		public string EntrustHandicap { get; set; }
		/// <summary>
		/// 备注字段
		/// </summary>
		public string AdditionalInfo { get; set; }
		/// <summary>
		/// 币种代码
		/// </summary>
		public string MoneyType { get; set; }
		/// <summary>
		/// 算法ID
		/// </summary>
		private string algorithmId;

		public string AlgorithmId
		{
			get { return algorithmId; }
			set { algorithmId = value;
				base.OnPropertyChanged("AlgorithmId");
			}
		}
		/// <summary>
		/// 日期
		/// </summary>
		public int TradeDate { get; set; }
		/// <summary>
		/// 撤单出错原因
		/// </summary>
		public string WithdrawErrorInfo { get; set; }

		#region 算法委托参数

		/// <summary>
		/// 算法类型
		/// </summary>
		private AlgoTypeEnum algoType;

		public AlgoTypeEnum AlgoType
		{
			get { return algoType; }
			set { algoType = value;
				base.OnPropertyChanged("AlgoType"); }
		}

		/// <summary>
		/// 算法设置
		/// </summary>
		private TWAPAlgorithm algoInfo;

		/// <summary>
		/// Replacing the whole object notifies bound views, but changing members of the existing
		/// TWAPAlgorithm raises nothing from this class.
		/// </summary>
		public TWAPAlgorithm AlgoInfo
		{
			get { return algoInfo; }
			set { algoInfo = value; base.OnPropertyChanged("AlgoInfo"); }
		}

		/// <summary>
		/// 算法委托子委托号
		/// </summary>
		private HashSet<string> algoEntrustNoList;

		/// <summary>
		/// This set has no initializer and is not created in the constructor, so it is null until
		/// assigned. Callers must assign it before adding to it.
		/// </summary>
		public HashSet<string> AlgoEntrustNoList
		{
			get { return algoEntrustNoList; }
			set { algoEntrustNoList = value; }
		}

		/// <summary>
		/// 最小批量
		/// </summary>
		public int FexMinVolume { get; set; }

		/// <summary>
		/// 委托余额
		/// </summary>
		public double EntrustBalance { get; set; }

		/// <summary>
		/// 到期年收益率
		/// </summary>
		public double ExpireYearRate { get; set; }

		/// <summary>
		/// 购回日期
		/// </summary>
		public int RepurchaseDate { get; set; }

		/// <summary>
		/// 时间条件
		/// </summary>
		public int TimeCondition { get; set; }

		/// <summary>
		/// 数量条件
		/// </summary>
		public int VolumeCondition { get; set; }

		/// <summary>
		/// 订单生成时的成交数
		/// </summary>
		[JsonIgnore]
		public Dictionary<int, int> AlgoEntrustAmountDic { get; set; }

		/// <summary>
		/// 申报号
		/// </summary>
		public string OrigReportID { get; set; }

		/// <summary>
		/// 报价请求编号
		/// </summary>
		public string OppReportID { get; set; }

		/// <summary>
		/// 策略参数
		/// </summary>
		public string SwapParamStr { get; set; }

		/// <summary>
		/// 备注
		/// </summary>
		public string Remark { get; set; }

		/// <summary>
		/// 算法未完成量
		/// </summary>
		public int AlgoIncompleteAmount { get; set; }

		/// <summary>
		/// 方案ibr 
		/// </summary>
		public string SchemeInsCode { get; set; }

		/// <summary>
		/// 柜台方案中的策略参数
		/// </summary>
		public Dictionary<string, string> StrategyParams { get; set; }

		/// <summary>
		/// 方案明细ibr
		/// </summary>
		public List<AlgoSchemeStock> SchemeStocks { get; set; }

		/// <summary>
		/// 柜台方案明细
		/// </summary>
		public List<DayTradeStrategySchemeCodeInfo> SmartStocks { get; set; }

		/// <summary>
		/// 市场名称
		/// </summary>
		public string ExchangeTypeStr { get; set; }

		/// <summary>
		/// 买卖方向名称
		/// </summary>
		public string EntrustBSStr { get; set; }

		/// <summary>
		/// 委托数量
		/// </summary>
		public string EntrustAmountStr { get; set; }

		/// <summary>
		/// 代码
		/// </summary>
		public string StockCodeStr { get; set; }

		/// <summary>
		/// 委托价格
		/// </summary>
		public string EntrustPriceStr { get; set; }

		/// <summary>
		/// 委托类型
		/// </summary>
		public string EntrustPriceTypeStr { get; set; }

		/// <summary>
		/// 投资类型
		/// </summary>
		public string StockTargetTypeStr { get; set; }

		/// <summary>
		/// 业务分类
		/// </summary>
		public string BusinClassStr { get; set; }

		/// <summary>
		/// 参数
		/// </summary>
		public string ParamStr { get; set; }
		#endregion

		public string EntrustNoDBF
		{
			// The key joins FundAccount, EntrustDirection and EntrustNo with underscores, so an
			// account "A1", direction "1" and entrust number "1002" give "A1_1_1002"; a null part
			// becomes an empty segment, giving "A1__1002". The string is rebuilt on every read and
			// nothing is cached.
			get { return string.Format("{0}_{1}_{2}", FundAccount, EntrustDirection, EntrustNo); }
			// The setter discards the value, so anything assigned here, including values filled in
			// by a deserializer or a two-way binding, is lost and the key is always recomputed
			// from its parts.
			set {  }
		}
		/// <summary>
		/// 委托方向
		/// DBF上为字符串，真正的值为：DBF_IO_EntrustDirection
		/// </summary>
		private string entrustDirection;

		/// <summary>
		/// This setter raises no change notification, so neither this column nor EntrustNoDBF
		/// refreshes on screen when only the direction changes.
		/// </summary>
		public string EntrustDirection
		{
			get { return entrustDirection; }
			set { entrustDirection = value; }
		}

		/// <summary>
		/// 错误编码
		/// </summary>
		public string ErrorCode { get; set; }

		/// <summary>
		/// 核对成交标志
		/// </summary>
		public char RecordDealFalg { get; set; }

		/// <summary>
		/// 保留字段
		/// </summary>
		public string Reserve { get; set; }

		/// <summary>
		/// 保留字段2
		/// </summary>
		public string Reserve2 { get; set; }

		/// <summary>
		/// 特殊标志
		/// </summary>
		public string SpecialFlag { get; set; }

		/// <summary>
		/// 业务标记
		/// </summary>
		public string BusinessFlag { get; set; }

		/// <summary>
		/// 撤销标记
		/// </summary>
		public string WithdrawFlag { get; set; }

		/// <summary>
		/// 操作前系统冻结金额
		/// </summary>
		public double PreFreezeBalance { get; set; }

		/// <summary>
		/// 操作前系统收入金额
		/// </summary>
		public double PreIncomeBalance { get; set; }

		/// <summary>
		/// 授权订单号
		/// </summary>
		public string OrderNo { get; set; }

		/// <summary>
		/// 合同号
		/// </summary>
		public string BusinessId { get; set; }

		/// <summary>
		/// 成交日期
		/// </summary>
		public int BusinessDate { get; set; }

		/// <summary>
		/// 成交时间
		/// </summary>
		public int BusinessTime { get; set; }

		/// <summary>
		/// 参考总成本
		/// </summary>
		public int TotalCost { get; set; }

		/// <summary>
		/// 是否已撤单（针对算法委托子订单）
		/// </summary>
		public bool IsWithdraw { get; set; }
	}
}
