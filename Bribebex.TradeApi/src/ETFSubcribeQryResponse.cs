/*
 * Holds one row returned by a subscription order query as bindable properties. Every property
 * except PositionStr reads and writes through the GetValue and SetValue methods inherited from
 * BindableBase, so setting a field from query results goes through the base class rather than a
 * backing field. The class has no logic of its own: values are filled in and read back one
 * property at a time, in any order.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// One row of a subscription order query; notifying properties keep a bound grid current.
	/// </summary>
	public class ETFSubcribeQryResponse : BindableBase, IResponse
	{

		public string FundAccount
		{
			// The getter and setter pass the same lambda naming this property; that lambda is the
			// only thing telling the base class which value is meant, so a lambda copied from
			// another property would make both read and write one value.
			get { return GetValue(() => FundAccount); }
			set { SetValue(() => FundAccount, value); }
		}

		public int BranchNo
		{
			get { return GetValue(() => BranchNo); }
			set { SetValue(() => BranchNo, value); }
		}

		public string ExchangeType
		{
			get { return GetValue(() => ExchangeType); }
			set { SetValue(() => ExchangeType, value); }
		}

		public string StockAccount
		{
			get { return GetValue(() => StockAccount); }
			set { SetValue(() => StockAccount, value); }
		}

		public string StockCode
		{
			get { return GetValue(() => StockCode); }
			set { SetValue(() => StockCode, value); }
		}

		public string StockName
		{
			get { return GetValue(() => StockName); }
			set { SetValue(() => StockName, value); }
		}

		public string ComponentCode
		{
			get { return GetValue(() => ComponentCode); }
			set { SetValue(() => ComponentCode, value); }
		}

		public string ComponentName
		{
			get { return GetValue(() => ComponentName); }
			set { SetValue(() => ComponentName, value); }
		}

		/// <summary>
		/// Kept as a raw char code; no mapping is applied here.
		/// </summary>
		public char ETFCodeType
		{
			get { return GetValue(() => ETFCodeType); }
			set { SetValue(() => ETFCodeType, value); }
		}

		public string CancelStatus
		{
			get { return GetValue(() => CancelStatus); }
			set { SetValue(() => CancelStatus, value); }
		}

		/// <summary>
		/// An int, so only whole amounts can be held.
		/// </summary>
		public int EntrustAmount
		{
			get { return GetValue(() => EntrustAmount); }
			set { SetValue(() => EntrustAmount, value); }
		}

		/// <summary>
		/// Held as an int, so date handling needs its own parsing.
		/// </summary>
		public int EntrustDate
		{
			get { return GetValue(() => EntrustDate); }
			set { SetValue(() => EntrustDate, value); }
		}

		/// <summary>
		/// Like ETFCodeType, a single raw char code with no mapping here; EntrustWay below follows
		/// the same form.
		/// </summary>
		public char EntrustStatus
		{
			get { return GetValue(() => EntrustStatus); }
			set { SetValue(() => EntrustStatus, value); }
		}

		public char EntrustWay
		{
			get { return GetValue(() => EntrustWay); }
			set { SetValue(() => EntrustWay, value); }
		}

		public string EntrustType
		{
			get { return GetValue(() => EntrustType); }
			set { SetValue(() => EntrustType, value); }
		}
		/// <summary>
		/// Unlike the rest, a plain auto-property that raises no change notice.
		/// </summary>
		public string PositionStr { get; set; }
		/// <summary>
		/// The one-line form from here down behaves exactly like the expanded properties above;
		/// only the layout differs.
		/// </summary>
		public int Actionflag { get { return GetValue(() => Actionflag); } set { SetValue(() => Actionflag, value); } }
		/// <summary>
		/// A double, so cash figures are binary floating point and may show rounding in sums or
		/// comparisons; MmValue and PreCashValue share this form.
		/// </summary>
		public double CashValue { get { return GetValue(() => CashValue); } set { SetValue(() => CashValue, value); } }
		public int CreationMethod { get { return GetValue(() => CreationMethod); } set { SetValue(() => CreationMethod, value); } }
		public int DirectionFlag { get { return GetValue(() => DirectionFlag); } set { SetValue(() => DirectionFlag, value); } }
		public string EntrustNo { get { return GetValue(() => EntrustNo); } set { SetValue(() => EntrustNo, value); } }
		public string ErrorInfo { get { return GetValue(() => ErrorInfo); } set { SetValue(() => ErrorInfo, value); } }
		/// <summary>
		/// Stored as an int, the same form as EntrustDate.
		/// </summary>
		public int InitDate { get { return GetValue(() => InitDate); } set { SetValue(() => InitDate, value); } }
		public string MissMethod { get { return GetValue(() => MissMethod); } set { SetValue(() => MissMethod, value); } }
		public double MmValue { get { return GetValue(() => MmValue); } set { SetValue(() => MmValue, value); } }
		public string MoneyType { get { return GetValue(() => MoneyType); } set { SetValue(() => MoneyType, value); } }
		public double PreCashValue { get { return GetValue(() => PreCashValue); } set { SetValue(() => PreCashValue, value); } }
		public string ReportInfo { get { return GetValue(() => ReportInfo); } set { SetValue(() => ReportInfo, value); } }
		public int Rows { get { return GetValue(() => Rows); } set { SetValue(() => Rows, value); } }
		/// <summary>
		/// Last notifying property; only PositionStr above stays outside the base class's handling.
		/// </summary>
		public string StockHolder { get { return GetValue(() => StockHolder); } set { SetValue(() => StockHolder, value); } }
	}
}
