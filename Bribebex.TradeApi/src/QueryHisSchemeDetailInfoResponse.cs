/*
 * A single result record for a historical scheme's detail, holding account, strategy, security,
 * order and deal figures, fees and profit. Every property is a plain get/set over a private field
 * or an auto-property, so setting a value only stores it and runs no other code. UpdateDetailInfo
 * merges a buy-side record and a sell-side record into the buy-side one. It copies each side's
 * entrust, deal and average-price figures into the Buy* and Sell* slots and adds the sell side's
 * entrust and cancel counts to the buy side's.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.WPF.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// Derives from BindableBase and implements IResponse, but none of the setters below call
	/// anything from the base class. They only assign the backing field.
	/// </summary>
	public class QueryHisSchemeDetailInfoResponse
		: Bribebex.WPF.Core.BindableBase, IResponse
	{
		private string fundAccount;
		public string FundAccount
		{
			get
			{
				return fundAccount;
			}
			set
			{
				fundAccount = value;
			}
		}

		private char assetProp;
		public char AssetProp
		{
			get
			{
				return assetProp;
			}
			set
			{
				assetProp = value;
			}
		}

		private int strategyId;
		public int StrategyId
		{
			get
			{
				return strategyId;
			}
			set
			{
				strategyId = value;
			}
		}

		private string strategyName;
		public string StrategyName
		{
			get
			{
				return strategyName;
			}
			set
			{
				strategyName = value;
			}
		}

		private string schemeInsCode;
		public string SchemeInsCode
		{
			get
			{
				return schemeInsCode;
			}
			set
			{
				schemeInsCode = value;
			}
		}

		private char algoStatus;
		public char AlgoStatus
		{
			get
			{
				return algoStatus;
			}
			set
			{
				algoStatus = value;
			}
		}

		private string marketNo;
		public string MarketNo
		{
			get
			{
				return marketNo;
			}
			set
			{
				marketNo = value;
			}
		}

		private string reportCode;
		public string ReportCode
		{
			get
			{
				return reportCode;
			}
			set
			{
				reportCode = value;
			}
		}

		private string stockName;
		public string StockName
		{
			get
			{
				return stockName;
			}
			set
			{
				stockName = value;
			}
		}

		private string entrustDirection;
		public string EntrustDirection
		{
			get
			{
				return entrustDirection;
			}
			set
			{
				entrustDirection = value;
			}
		}

		/// <summary>
		/// InsAmount, EntrustAmount, DealAmount, DealBalance and DealAvgPrice are the figures that
		/// UpdateDetailInfo reads from each side when it fills the Buy* and Sell* fields.
		/// </summary>
		private double insAmount;
		public double InsAmount
		{
			get
			{
				return insAmount;
			}
			set
			{
				insAmount = value;
			}
		}

		private double entrustAmount;
		public double EntrustAmount
		{
			get
			{
				return entrustAmount;
			}
			set
			{
				entrustAmount = value;
			}
		}

		private double dealAmount;
		public double DealAmount
		{
			get
			{
				return dealAmount;
			}
			set
			{
				dealAmount = value;
			}
		}

		private double dealBalance;
		public double DealBalance
		{
			get
			{
				return dealBalance;
			}
			set
			{
				dealBalance = value;
			}
		}

		private double dealAvgPrice;
		public double DealAvgPrice
		{
			get
			{
				return dealAvgPrice;
			}
			set
			{
				dealAvgPrice = value;
			}
		}

		private int entrustTimes;
		public int EntrustTimes
		{
			get
			{
				return entrustTimes;
			}
			set
			{
				entrustTimes = value;
			}
		}

		private int canceledTimes;
		public int CanceledTimes
		{
			get
			{
				return canceledTimes;
			}
			set
			{
				canceledTimes = value;
			}
		}

		private string schemeCode;
		public string SchemeCode
		{
			get
			{
				return schemeCode;
			}
			set
			{
				schemeCode = value;
			}
		}

		private int createDate;
		public int CreateDate
		{
			get
			{
				return createDate;
			}
			set
			{
				createDate = value;
			}
		}

		private double profitBalance;
		public double ProfitBalance
		{
			get
			{
				return profitBalance;
			}
			set
			{
				profitBalance = value;
			}
		}

		private double fee;
		public double Fee
		{
			get
			{
				return fee;
			}
			set
			{
				fee = value;
			}
		}

		private double profitBalanceContainFee;
		public double ProfitBalanceContainFee
		{
			get
			{
				return profitBalanceContainFee;
			}
			set
			{
				profitBalanceContainFee = value;
			}
		}

		private int businessDate;
		public int BusinessDate
		{
			get
			{
				return businessDate;
			}
			set
			{
				businessDate = value;
			}
		}

		private double buyEntrustAmount;
		public double BuyEntrustAmount
		{
			get
			{
				return buyEntrustAmount;
			}
			set
			{
				buyEntrustAmount = value;
			}
		}

		private double sellEntrustAmount;
		public double SellEntrustAmount
		{
			get
			{
				return sellEntrustAmount;
			}
			set
			{
				sellEntrustAmount = value;
			}
		}

		private double buyDealAmount;
		public double BuyDealAmount
		{
			get
			{
				return buyDealAmount;
			}
			set
			{
				buyDealAmount = value;
			}
		}

		private double sellDealAmount;
		public double SellDealAmount
		{
			get
			{
				return sellDealAmount;
			}
			set
			{
				sellDealAmount = value;
			}
		}

		private double buyDealBalance;
		public double BuyDealBalance
		{
			get
			{
				return buyDealBalance;
			}
			set
			{
				buyDealBalance = value;
			}
		}

		private double sellDealBalance;
		public double SellDealBalance
		{
			get
			{
				return sellDealBalance;
			}
			set
			{
				sellDealBalance = value;
			}
		}

		private double buyDealAvgPrice;
		public double BuyDealAvgPrice
		{
			get
			{
				return buyDealAvgPrice;
			}
			set
			{
				buyDealAvgPrice = value;
			}
		}

		private double sellDealAvgPrice;
		public double SellDealAvgPrice
		{
			get
			{
				return sellDealAvgPrice;
			}
			set
			{
				sellDealAvgPrice = value;
			}
		}

		/// <summary>
		/// Works only on its two arguments and never reads or writes the instance it is called on.
		/// It mutates buyDetailInfo in place and leaves sellDetailInfo unchanged. A null argument
		/// throws NullReferenceException at the first access to it.
		/// </summary>
		public QueryHisSchemeDetailInfoResponse UpdateDetailInfo(QueryHisSchemeDetailInfoResponse buyDetailInfo, QueryHisSchemeDetailInfoResponse sellDetailInfo)
		{
			// The buy record's own EntrustAmount, DealAmount, DealBalance and DealAvgPrice are
			// left as they were. After this step those fields and the matching Buy* fields hold
			// the same buy-side values.
			buyDetailInfo.BuyEntrustAmount = buyDetailInfo.EntrustAmount;
			buyDetailInfo.BuyDealAmount = buyDetailInfo.DealAmount;
			buyDetailInfo.BuyDealBalance = buyDetailInfo.DealBalance;
			buyDetailInfo.BuyDealAvgPrice = buyDetailInfo.DealAvgPrice;
			// Sell-side figures are copied by value, so later changes to sellDetailInfo do not
			// reach the merged record.
			buyDetailInfo.SellEntrustAmount = sellDetailInfo.EntrustAmount;
			buyDetailInfo.SellDealAmount = sellDetailInfo.DealAmount;
			buyDetailInfo.SellDealBalance = sellDetailInfo.DealBalance;
			buyDetailInfo.SellDealAvgPrice = sellDetailInfo.DealAvgPrice;
			// The counts are added, not copied. For example, buy EntrustTimes 3 and sell
			// EntrustTimes 2 give 5. Calling again with the same sell record gives 7, because each
			// call adds once more.
			buyDetailInfo.EntrustTimes += sellDetailInfo.EntrustTimes;
			buyDetailInfo.CanceledTimes += sellDetailInfo.CanceledTimes;
			// Returns the same object that was passed as buyDetailInfo, not a new copy.
			return buyDetailInfo;
		}
		/// <summary>
		/// These auto-properties behave like the field-backed ones above: each only stores and
		/// returns its value. UpdateDetailInfo leaves all of them untouched.
		/// </summary>
		public int AlgoQuantity { get; set; }
		public string AlgostrategyParams { get; set; }
		public double BuyScale { get; set; }
		public double CommissionRate { get; set; }
		public string CreateCause { get; set; }
		public int CreateTime { get; set; }
		public string ExchangeType { get; set; }
		public int InstanceId { get; set; }
		public int PendingOrderCount { get; set; }
		public string RevokeCause { get; set; }
		public string SchemeEndTime { get; set; }
		public string SchemeName { get; set; }
		public string SchemeStartTime { get; set; }
		public char SchemeStatus { get; set; }
		public double TransactionFee { get; set; }
	}
}
