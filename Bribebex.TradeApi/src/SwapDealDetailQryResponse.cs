/*
 * Holds one row of a swap deal-detail query result: client, contract, trade unit, date range,
 * underlying code, prices and shares. It also carries the structured-note terms such as strike,
 * knock-in barrier, cap and participation rates, plus the currencies and an exchange rate. Unlike
 * the other response classes it does not derive from BindableBase. Each property is a plain get
 * and set over its own private field, so a setter only assigns and nothing else runs.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class SwapDealDetailQryResponse : IResponse
	{
		/// <summary>
		/// Fields keep their language defaults until set, meaning null for strings and 0 for ints
		/// and doubles, so a zero price or rate cannot be told apart from one that was never
		/// filled.
		/// </summary>
		private string clientId;

		private string contractId;

		private string tradeUnit;

		/// <summary>
		/// StartDate and EndDate are plain ints with no parsing or range check here. Any int is
		/// accepted, including 0 or an EndDate that falls before StartDate.
		/// </summary>
		private int startDate;

		private int endDate;

		private string stockCode;

		private double applyPrice;

		private double beginPrice;

		private double compactBalance;

		private double optionsAmount;

		private string optionsType;

		private double coilStrike;

		private double productApplyPrice;

		private double kiBarrier;

		private double callCap;

		/// <summary>
		/// CALLLEVERAGERATIO, UPPERLEVERAGERATIO and LOWERLEVERAGERATIO are independent doubles,
		/// and nothing here checks that the lower ratio stays below the upper one.
		/// </summary>
		private double callLeverageRatio;

		private double upperLeverageRatio;

		private double lowerLeverageRatio;

		/// <summary>
		/// hasKi is an int rather than a bool, and no values for it are defined here, so callers
		/// must agree on its encoding.
		/// </summary>
		private int hasKi;

		/// <summary>
		/// productBeginPrice is a string while beginPrice is a double. Code that compares the two
		/// must parse this one and handle null or non-numeric text.
		/// </summary>
		private string productBeginPrice;

		private string moneyType;

		private string settleMoneyType;

		/// <summary>
		/// rate is stored as given, and nothing here uses it to convert between MoneyType and
		/// SettleMoneyType.
		/// </summary>
		private double rate;

		/// <summary>
		///            客户号
		/// </summary>
		public string ClientId
		{
			get
			{
				return clientId;
			}
			set
			{
				clientId = value;
			}
		}

		/// <summary>
		///            合同编号
		/// </summary>
		public string ContractId
		{
			get
			{
				return contractId;
			}
			set
			{
				contractId = value;
			}
		}

		/// <summary>
		///            交易单元
		/// </summary>
		public string TradeUnit
		{
			get
			{
				return tradeUnit;
			}
			set
			{
				tradeUnit = value;
			}
		}

		/// <summary>
		///            起始日期
		/// </summary>
		public int StartDate
		{
			get
			{
				return startDate;
			}
			set
			{
				startDate = value;
			}
		}

		/// <summary>
		///            终止日期
		/// </summary>
		public int EndDate
		{
			get
			{
				return endDate;
			}
			set
			{
				endDate = value;
			}
		}

		/// <summary>
		///            证券代码
		/// </summary>
		public string StockCode
		{
			get
			{
				return stockCode;
			}
			set
			{
				stockCode = value;
			}
		}

		/// <summary>
		///            申报价
		/// </summary>
		public double ApplyPrice
		{
			get
			{
				return applyPrice;
			}
			set
			{
				applyPrice = value;
			}
		}

		/// <summary>
		///            期初价
		/// </summary>
		public double BeginPrice
		{
			get
			{
				return beginPrice;
			}
			set
			{
				beginPrice = value;
			}
		}

		/// <summary>
		///            期初份额
		/// </summary>
		public double CompactBalance
		{
			get
			{
				return compactBalance;
			}
			set
			{
				compactBalance = value;
			}
		}

		/// <summary>
		///            合约份额
		/// </summary>
		public double OptionsAmount
		{
			get
			{
				return optionsAmount;
			}
			set
			{
				optionsAmount = value;
			}
		}

		/// <summary>
		///            合约类型
		/// </summary>
		public string OptionsType
		{
			get
			{
				return optionsType;
			}
			set
			{
				optionsType = value;
			}
		}

		/// <summary>
		///            ELN行权价格
		/// </summary>
		public double COILSTRIKE
		{
			get
			{
				return coilStrike;
			}
			set
			{
				coilStrike = value;
			}
		}

		/// <summary>
		///            代客户申报价
		/// </summary>
		public double ProductApplyPrice
		{
			get
			{
				return productApplyPrice;
			}
			set
			{
				productApplyPrice = value;
			}
		}

		/// <summary>
		///            ELN敲入价格
		/// </summary>
		public double KIBARRIER
		{
			get
			{
				return kiBarrier;
			}
			set
			{
				kiBarrier = value;
			}
		}

		/// <summary>
		///            CALL-CAP
		/// </summary>
		public double CALLCAP
		{
			get
			{
				return callCap;
			}
			set
			{
				callCap = value;
			}
		}

		/// <summary>
		///            参与率1
		/// </summary>
		public double CALLLEVERAGERATIO
		{
			get
			{
				return callLeverageRatio;
			}
			set
			{
				callLeverageRatio = value;
			}
		}

		/// <summary>
		///            ELN上限参与率
		/// </summary>
		public double UPPERLEVERAGERATIO
		{
			get
			{
				return upperLeverageRatio;
			}
			set
			{
				upperLeverageRatio = value;
			}
		}

		/// <summary>
		///            ELN下限参与率
		/// </summary>
		public double LOWERLEVERAGERATIO
		{
			get
			{
				return lowerLeverageRatio;
			}
			set
			{
				lowerLeverageRatio = value;
			}
		}

		/// <summary>
		///            是否敲入过
		/// </summary>
		public int HASKI
		{
			get
			{
				return hasKi;
			}
			set
			{
				hasKi = value;
			}
		}

		/// <summary>
		///            代客户期初价
		/// </summary>
		public string ProductBeginPrice
		{
			get
			{
				return productBeginPrice;
			}
			set
			{
				productBeginPrice = value;
			}
		}

		/// <summary>
		///            货币类型
		/// </summary>
		public string MoneyType
		{
			get
			{
				return moneyType;
			}
			set
			{
				moneyType = value;
			}
		}

		/// <summary>
		///            结算货币类型
		/// </summary>
		public string SettleMoneyType
		{
			get
			{
				return settleMoneyType;
			}
			set
			{
				settleMoneyType = value;
			}
		}

		/// <summary>
		///            汇率
		/// </summary>
		public double Rate
		{
			get
			{
				return rate;
			}
			set
			{
				rate = value;
			}
		}
	}
}
