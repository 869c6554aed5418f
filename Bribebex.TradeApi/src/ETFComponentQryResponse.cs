/*
 * Describes one component row of an ETF query result, usable wherever an IResponse is expected.
 * Most properties keep their values in the BindableBase base through GetValue and SetValue, each
 * call keyed by a lambda naming that same property. The trailing group from PositionStr onward,
 * except PreClose, are plain auto-properties held in compiler backing fields, so no base-class
 * handling runs when they are set.
 */
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	public class ETFComponentQryResponse : BindableBase, IResponse
	{

		public bool IsComponentCodeChecked
		{
			// The lambda tells the base class which stored value to read or write, so a copied
			// accessor left pointing at another property would share that property's value.
			get { return GetValue(() => IsComponentCodeChecked); }
			set { SetValue(() => IsComponentCodeChecked, value); }
		}

		public string ComponentMarket
		{
			get { return GetValue(() => ComponentMarket); }
			set { SetValue(() => ComponentMarket, value); }
		}

		public int EntrustAmount
		{
			get { return GetValue(() => EntrustAmount); }
			set { SetValue(() => EntrustAmount, value); }
		}

		public int DealAmount
		{
			get { return GetValue(() => DealAmount); }
			set { SetValue(() => DealAmount, value); }
		}

		/// <summary>
		/// Entrust, deal and wait amounts are stored separately, and nothing in this class derives
		/// one from the others.
		/// </summary>
		public int WaitAmount
		{
			get { return GetValue(() => WaitAmount); }
			set { SetValue(() => WaitAmount, value); }
		}

		public decimal MarketValue
		{
			get { return GetValue(() => MarketValue); }
			set { SetValue(() => MarketValue, value); }
		}

		public decimal ComponentPrice
		{
			get { return GetValue(() => ComponentPrice); }
			set { SetValue(() => ComponentPrice, value); }
		}

		public long ComponentNumber
		{
			get { return GetValue(() => ComponentNumber); }
			set { SetValue(() => ComponentNumber, value); }
		}

		public decimal ChangePct
		{
			get { return GetValue(() => ChangePct); }
			set { SetValue(() => ChangePct, value); }
		}

		public double Complete
		{
			get { return GetValue(() => Complete); }
			set { SetValue(() => Complete, value); }
		}

		public string Status
		{
			get { return GetValue(() => Status); }
			set { SetValue(() => Status, value); }
		}

		public string ComponentName
		{
			get { return GetValue(() => ComponentName); }
			set { SetValue(() => ComponentName, value); }
		}

		/// <summary>
		/// Kept apart from ReplaceFlagBase and IsReplace; assigning one never updates the others
		/// within this class.
		/// </summary>
		public char ReplaceFlag
		{
			get { return GetValue(() => ReplaceFlag); }
			set { SetValue(() => ReplaceFlag, value); }
		}

		public bool IsReplace
		{
			get { return GetValue(() => IsReplace); }
			set { SetValue(() => IsReplace, value); }
		}

		public bool IsPosition
		{
			get { return GetValue(() => IsPosition); }
			set { SetValue(() => IsPosition, value); }
		}

		public double ReplaceRatio
		{
			get { return GetValue(() => ReplaceRatio); }
			set { SetValue(() => ReplaceRatio, value); }
		}

		public double ReplaceBalance
		{
			get { return GetValue(() => ReplaceBalance); }
			set { SetValue(() => ReplaceBalance, value); }
		}

		public int EnableAmount
		{
			get { return GetValue(() => EnableAmount); }
			set { SetValue(() => EnableAmount, value); }
		}

		public int CurrentAmount
		{
			get { return GetValue(() => CurrentAmount); }
			set { SetValue(() => CurrentAmount, value); }
		}

		public string ComponentCode
		{
			get { return GetValue(() => ComponentCode); }
			set { SetValue(() => ComponentCode, value); }
		}

		public int ComponentAmount
		{
			get { return GetValue(() => ComponentAmount); }
			set { SetValue(() => ComponentAmount, value); }
		}
		/// <summary>
		/// A plain auto-property placed among bound ones, so unlike its neighbours it bypasses
		/// SetValue.
		/// </summary>
		public string PositionStr { get; set; }
		public decimal PreClose
		{
			get { return GetValue(()=>PreClose); }
			set { SetValue(()=>PreClose, value); }
		}

		public string EntrustNo { get; set; }

		public char EntrustStatus { get; set; }

		public char ReplaceFlagBase { get; set; }

		public int HoldAmount { get; set; }

		public int CaluAmount { get; set; }

		public int TotalEntrustAmount { get; set; }

		/// <summary>
		/// These Now-prefixed amounts are separate from EntrustAmount, WaitAmount and DealAmount
		/// above, and nothing here copies values between them.
		/// </summary>
		public int NowEntrustAmount { get; set; }

		public int NowWaitAmount { get; set; }

		public int NowDealAmount { get; set; }
	}
}
