/*
 * Holds one ETF code query result as bindable properties: market, ETF type and codes, creation
 * unit size, cash differences, substitution limits, net asset values and the packed component
 * list. Every property except PositionStr keeps no field of its own. Its getter and setter pass a
 * lambda naming the property to the inherited BindableBase GetValue and SetValue, which keep the
 * value in the base class. The class also implements IResponse and is declared partial, so other
 * declarations of the type may add members.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// ETF代码查询响应
	/// </summary>
	public partial class ETFCodeQryResponse : BindableBase, IResponse
	{
		/// <summary>
		/// ETF申赎查询方式: Service2='true'，ETF股票篮查询方式: Service2='false'。
		/// </summary>
		public bool IsChecked
		{
			get
			{
				// The lambda only names the property. GetValue reads the value kept under that
				// name in the BindableBase store, so the class declares no backing fields, and the
				// other bindable getters here follow the same pattern.
				return GetValue(() => this.IsChecked);
			}
			set
			{
				// SetValue writes into the same store, keyed by this property. The getter and
				// setter lambdas must therefore name the same member: a copied property that kept
				// the old name in one lambda would read and write different entries.
				SetValue(() => this.IsChecked, value);
			}
		}
		/// <summary>
		/// 交易市场类型
		/// 上海：SH
		/// 深圳：SZ
		/// </summary>
		public string ExchangeType
		{
			get
			{
				return GetValue(()=>this.ExchangeType);
			}
			set
			{
				SetValue(()=>this.ExchangeType,value);
			}
		}
		/// <summary>
		/// ETF证券类型
		/// 股票型：E（默认）
		/// 跨市场股票型：Z
		/// 债券型：B
		/// 跨市场债券型：F
		/// 黄金ETF：G
		/// 实物黄金：J
		/// 货币型：H
		/// 商品型：S
		/// QDII ETF：Q
		/// 境外股票ETF：W
		/// </summary>
		public Char ETFCodeType
		{
			get
			{
				return GetValue(()=>this.ETFCodeType);
			}
			set
			{
				SetValue(()=>this.ETFCodeType,value);
			}
		}
		/// <summary>
		/// 证券代码
		/// </summary>
		public string StockCode
		{
			get
			{
				return GetValue(()=>this.StockCode);
			}
			set
			{
				SetValue(()=>this.StockCode,value);
			}
		}
		/// <summary>
		/// 基金账户
		/// </summary>
		public string FundCode
		{
			get
			{
				return GetValue(()=>this.FundCode);
			}
			set
			{
				SetValue(()=>this.FundCode,value);
			}
		}
		/// <summary>
		/// 资金账号
		/// </summary>
		public string CapitalCode
		{
			get
			{
				return GetValue(()=>this.CapitalCode);
			}
			set
			{
				SetValue(()=>this.CapitalCode,value);
			}
		}
		/// <summary>
		/// 申购代码
		/// </summary>
		public string SubscribeCode
		{
			get
			{
				return GetValue(()=>this.SubscribeCode);
			}
			set
			{
				SetValue(()=>this.SubscribeCode,value);
			}
		}
		/// <summary>
		/// 赎回代码
		/// </summary>
		public string SubscriptionCode
		{
			get
			{
				return GetValue(()=>this.SubscriptionCode);
			}
			set
			{
				SetValue(()=>this.SubscriptionCode,value);
			}
		}
		/// <summary>
		/// 申报单位份额
		/// </summary>
		public int ReportUnit
		{
			get
			{
				return GetValue(()=>this.ReportUnit);
			}
			set
			{
				SetValue(()=>this.ReportUnit,value);
			}
		}
		/// <summary>
		/// ETF最小申赎单位份额现金差额
		/// </summary>
		public double CashBalance
		{
			get
			{
				return GetValue(()=>this.CashBalance);
			}
			set
			{
				SetValue(()=>this.CashBalance,value);
			}
		}
		/// <summary>
		/// 最大现金替代比例
		/// </summary>
		public double MaxCashRatio
		{
			get
			{
				return GetValue(()=>this.MaxCashRatio);
			}
			set
			{
				SetValue(()=>this.MaxCashRatio,value);
			}
		}
		/// <summary>
		/// ETF禁止申赎清单状态(0 未设定 1设定)
		/// </summary>
		public Char Status
		{
			get
			{
				// Status holds the character '0' or '1', not an integer. The character '1' has
				// code 49, so the test Status == 1 is false for a set list, while Status == '1' is
				// true.
				return GetValue(()=>this.Status);
			}
			set
			{
				SetValue(()=>this.Status,value);
			}
		}
		/// <summary>
		/// 记录数
		/// </summary>
		public double RecordNum
		{
			get
			{
				return GetValue(()=>this.RecordNum);
			}
			set
			{
				SetValue(()=>this.RecordNum,value);
			}
		}
		/// <summary>
		/// 发布标志
		/// </summary>
		public int Publish
		{
			get
			{
				return GetValue(()=>this.Publish);
			}
			set
			{
				SetValue(()=>this.Publish,value);
			}
		}
		/// <summary>
		/// 交易日期
		/// </summary>
		public int TradingDay
		{
			get
			{
				return GetValue(()=>this.TradingDay);
			}
			set
			{
				SetValue(()=>this.TradingDay,value);
			}
		}
		/// <summary>
		/// 前交易日
		/// </summary>
		public int PreTradingDay
		{
			get
			{
				return GetValue(()=>this.PreTradingDay);
			}
			set
			{
				SetValue(()=>this.PreTradingDay,value);
			}
		}
		/// <summary>
		/// 预估现金差额
		/// </summary>
		public double CashComponent
		{
			get
			{
				return GetValue(()=>this.CashComponent);
			}
			set
			{
				SetValue(()=>this.CashComponent,value);
			}
		}
		/// <summary>
		/// T/100 基金份额净值
		/// </summary>
		public double NavPercu
		{
			get
			{
				return GetValue(()=>this.NavPercu);
			}
			set
			{
				SetValue(()=>this.NavPercu,value);
			}
		}
		/// <summary>
		/// T-1日基金份额净值
		/// </summary>
		public double Nav
		{
			get
			{
				return GetValue(()=>this.Nav);
			}
			set
			{
				SetValue(()=>this.Nav,value);
			}
		}
		/// <summary>
		/// 现金替代标识 默认值为0或为空,只能现金替代0b01
		/// </summary>
		public int CashUnit
		{
			get
			{
				// CashUnit is an int, so the 0b01 named in the summary is the same value as 1.
				return GetValue(()=>this.CashUnit);
			}
			set
			{
				SetValue(()=>this.CashUnit,value);
			}
		}
		/// <summary>
		/// 现金替代替代金额下限
		/// </summary>
		public double CashMin
		{
			get
			{
				return GetValue(()=>this.CashMin);
			}
			set
			{
				SetValue(()=>this.CashMin,value);
			}
		}
		/// <summary>
		/// 现金替代替代金额上限
		/// </summary>
		public double CashMax
		{
			get
			{
				return GetValue(()=>this.CashMax);
			}
			set
			{
				SetValue(()=>this.CashMax,value);
			}
		}
		/// <summary>
		/// 交易数量标识 默认值为0,只能股票替代0
		/// </summary>
		public int StockUnit
		{
			get
			{
				return GetValue(()=>this.StockUnit);
			}
			set
			{
				SetValue(()=>this.StockUnit,value);
			}
		}
		/// <summary>
		/// 交易数量替代数量下限
		/// </summary>
		public double StockMin
		{
			get
			{
				return GetValue(()=>this.StockMin);
			}
			set
			{
				SetValue(()=>this.StockMin,value);
			}
		}
		/// <summary>
		/// 交易数量替代数量上限
		/// </summary>
		public double StockMax
		{
			get
			{
				return GetValue(()=>this.StockMax);
			}
			set
			{
				SetValue(()=>this.StockMax,value);
			}
		}
		/// <summary>
		///  ETF成份证券信息，"000001,平安银行,3,1;600000,浦发银行,1,1;"，其中：000001为证券代码，平安银行为证券名称，3为证券数量，1为PD证券标志（0：非PD股票，1：PD股票，2：存在PD股票扣减金额）；当PD证券标志为1且pd_flag为1时，则其数量必须经过替代相关规则的验证；当其为0且pd_flag为0时则不校验，为2时kchange需要检验，为1时要检验shange
		/// </summary>
		public string PositionStr { get; set; }
		/// <summary>
		/// ETF简称
		/// </summary>
		public string ETFName
		{
			// PositionStr, just above, is a plain auto-property and sits outside the BindableBase
			// store. ETFName goes through GetValue and SetValue like the other properties, so only
			// properties written this way share whatever change handling SetValue provides.
			get
			{
				return GetValue(()=>this.ETFName);
			}
			set
			{
				SetValue(()=>this.ETFName,value);
			}
		}
		/// <summary>
		/// PD证券标志（0：非PD股票，1：PD股票，2：存在PD股票扣减金额）
		/// </summary>
		public Char PdSecuFlag
		{
			get
			{
				// The flag is stored as a Char, so the values from the summary are the characters
				// '0', '1' and '2'. These match the fourth comma-separated field of each
				// PositionStr entry.
				return GetValue(()=>this.PdSecuFlag);
			}
			set
			{
				SetValue(()=>this.PdSecuFlag,value);
			}
		}
		/// <summary>
		/// 申请通道，“客户端”、“网上营业厅”、“电话委托”、“手机终端”
		/// </summary>
		public Char ChannelType
		{
			get
			{
				// ChannelType holds one character even though the summary names whole channel
				// labels, so each channel must be mapped to a single code character before it is
				// assigned.
				return GetValue(()=>this.ChannelType);
			}
			set
			{
				SetValue(()=>this.ChannelType,value);
			}
		}
	}
}
