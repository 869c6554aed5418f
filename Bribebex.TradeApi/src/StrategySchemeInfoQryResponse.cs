/*
 * A flat data record for a single strategy scheme. It holds identifiers, a status code, money and
 * amount totals, text-valued options and a time window. Every property reads and writes through
 * the base class's GetValue and SetValue, each passing a lambda that names the property itself.
 * None of the values are derived here. Totals, net figures and the two average-price values are
 * kept exactly as set, and nothing checks them against each other.
 */
namespace Bribebex.TradeApi
{
	using Newtonsoft.Json;
	using System;
	using Bribebex.Core;
	using Bribebex.WPF.Core;
	
	/// <summary>
	/// Implements IResponse, so it can be handed wherever that interface is accepted. Each property
	/// keeps its value in BindableBase's store rather than in a field of its own.
	/// </summary>
	public class StrategySchemeInfoQryResponse : BindableBase, IResponse
	{
		public int InitDate
		{
			get { return GetValue(() => InitDate); }
			set { SetValue(() => InitDate, value); }
		}
		
		public string SchemeNo
		{
			get { return GetValue(() => SchemeNo); }
			set { SetValue(() => SchemeNo, value); }
		}
		
		public string SchemeName
		{
			get { return GetValue(() => SchemeName); }
			set { SetValue(() => SchemeName, value); }
		}
		
		/// <summary>
		/// A single char rather than a string, so only one status character can be held; the class
		/// does not restrict which one.
		/// </summary>
		public char SchemeStatus
		{
			get { return GetValue(() => SchemeStatus); }
			set { SetValue(() => SchemeStatus, value); }
		}
		
		public int StrategyNo
		{
			get { return GetValue(() => StrategyNo); }
			set { SetValue(() => StrategyNo, value); }
		}
		
		public string StrategyName
		{
			get { return GetValue(() => StrategyName); }
			set { SetValue(() => StrategyName, value); }
		}
		
		public int ValidDate
		{
			get { return GetValue(() => ValidDate); }
			set { SetValue(() => ValidDate, value); }
		}
		
		public double TotalQuota
		{
			get { return GetValue(() => TotalQuota); }
			set { SetValue(() => TotalQuota, value); }
		}
		
		public double TodayFare
		{
			get { return GetValue(() => TodayFare); }
			set { SetValue(() => TodayFare, value); }
		}
		
		public double TodayIncome
		{
			get { return GetValue(() => TodayIncome); }
			set { SetValue(() => TodayIncome, value); }
		}
		
		/// <summary>
		/// NetBuyBalance is stored separately and is not computed from BuyBalance and SellBalance.
		/// If one of these changes, the others stay as they were unless set too.
		/// </summary>
		public double TotalBuyBalance
		{
			get { return GetValue(() => TotalBuyBalance); }
			set { SetValue(() => TotalBuyBalance, value); }
		}
		
		public double TotalSellBalance
		{
			get { return GetValue(() => TotalSellBalance); }
			set { SetValue(() => TotalSellBalance, value); }
		}
		
		public double BuyBalance
		{
			get { return GetValue(() => BuyBalance); }
			set { SetValue(() => BuyBalance, value); }
		}
		
		public double SellBalance
		{
			get { return GetValue(() => SellBalance); }
			set { SetValue(() => SellBalance, value); }
		}
		
		public double NetBuyBalance
		{
			get { return GetValue(() => NetBuyBalance); }
			set { SetValue(() => NetBuyBalance, value); }
		}
		
		public double TotalIncomeBalance
		{
			get { return GetValue(() => TotalIncomeBalance); }
			set { SetValue(() => TotalIncomeBalance, value); }
		}
		
		public string PositionStr
		{
			get { return GetValue(() => PositionStr); }
			set { SetValue(() => PositionStr, value); }
		}
		
		/// <summary>
		/// Held in the same store as the reply fields, so changing it goes through SetValue just as
		/// they do.
		/// </summary>
		public bool IsChecked
		{
			get { return GetValue(() => IsChecked); }
			set { SetValue(() => IsChecked, value); }
		}
		
		public string StrategyParam
		{
			get { return GetValue(() => StrategyParam); }
			set { SetValue(() => StrategyParam, value); }
		}
		
		public string Progress
		{
			get { return GetValue(() => Progress); }
			set { SetValue(() => Progress, value); }
		}
		
		public double DealAmount
		{
			get { return GetValue(() => DealAmount); }
			set { SetValue(() => DealAmount, value); }
		}
		
		public double ReportAmount
		{
			get { return GetValue(() => ReportAmount); }
			set { SetValue(() => ReportAmount, value); }
		}
		
		/// <summary>
		/// This option and the next are strings rather than bools, so any text is kept as-is; this
		/// class does no parsing.
		/// </summary>
		public string StopSellingWhileBuyOverflow
		{
			get { return GetValue(() => StopSellingWhileBuyOverflow); }
			set { SetValue(() => StopSellingWhileBuyOverflow, value); }
		}
		
		public string CancelOverflowOrderAfterClearTime
		{
			get { return GetValue(() => CancelOverflowOrderAfterClearTime); }
			set { SetValue(() => CancelOverflowOrderAfterClearTime, value); }
		}
		
		/// <summary>
		/// StartTime and EndTime are plain strings; nothing checks their format or that the start
		/// comes before the end.
		/// </summary>
		public string StartTime
		{
			get { return GetValue(() => StartTime); }
			set { SetValue(() => StartTime, value); }
		}
		
		public string EndTime
		{
			get { return GetValue(() => EndTime); }
			set { SetValue(() => EndTime, value); }
		}
		
		/// <summary>
		/// Kept as set; this class does not compute it from DealAmount or any of the balances.
		/// </summary>
		public double TwapValue
		{
			get { return GetValue(() => TwapValue); }
			set { SetValue(() => TwapValue, value); }
		}
		
		public double VwapValue
		{
			get { return GetValue(() => VwapValue); }
			set { SetValue(() => VwapValue, value); }
		}
	}
}
