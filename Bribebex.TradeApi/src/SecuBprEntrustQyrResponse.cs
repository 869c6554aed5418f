/*
 * Holds one result row of an entrust query as a bindable object that implements IResponse. Most
 * properties store their values through the inherited GetValue and SetValue helpers, each keyed by
 * a lambda that names the property itself. PositionStr and the block of properties at the end are
 * plain auto-properties held in their own backing fields, so they bypass the base class entirely.
 * The class has no logic of its own beyond this storage, and nothing in it ties related fields
 * together.
 */
using Bribebex.WPF.Core;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// Deriving from BindableBase is what supplies GetValue and SetValue, so every non-auto
	/// property below depends on that base class for storage.
	/// </summary>
	public class SecuBprEntrustQyrResponse : BindableBase, IResponse
	{
		public string CbpconferID
		{
			get
			{
				// The lambda is handed to GetValue as an argument and is not called here. Calling
				// it here would make the getter recurse. Naming the property through an expression
				// instead of a string keeps the key in step if the property is renamed.
				return GetValue(() => CbpconferID);
			}
			set
			{
				// The expression tells SetValue which property the value belongs to. When a block
				// is copied for a new property, both lambdas must be changed, or the getter and
				// setter will read and write another property's value.
				SetValue(() => CbpconferID, value);
			}
		}

		public string EntrustNo
		{
			get
			{
				return GetValue(() => EntrustNo);
			}
			set
			{
				SetValue(() => EntrustNo, value);
			}
		}

		public string EntrustProp
		{
			get
			{
				return GetValue(() => EntrustProp);
			}
			set
			{
				SetValue(() => EntrustProp, value);
			}
		}

		/// <summary>
		/// A char holds a single code character rather than a string, so a multi-character value
		/// cannot be stored here.
		/// </summary>
		public char BprsrcStatus
		{
			get
			{
				return GetValue(() => BprsrcStatus);
			}
			set
			{
				SetValue(() => BprsrcStatus, value);
			}
		}

		public char EntrustBS
		{
			get
			{
				return GetValue(() => EntrustBS);
			}
			set
			{
				SetValue(() => EntrustBS, value);
			}
		}

		/// <summary>
		/// This is an auto-property, unlike its neighbours, so assigning it goes straight to its
		/// own field and never passes through SetValue.
		/// </summary>
		public string PositionStr { get; set; }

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
		/// This rate is a decimal, while the balance and ratio fields further down are doubles.
		/// Arithmetic that mixes them needs an explicit conversion in one direction.
		/// </summary>
		public decimal ExpireYearRate
		{
			get
			{
				return GetValue(() => ExpireYearRate);
			}
			set
			{
				SetValue(() => ExpireYearRate, value);
			}
		}

		/// <summary>
		/// The term and the day count are whole numbers, so any fractional part is lost before a
		/// value is stored here.
		/// </summary>
		public int RepoTerm
		{
			get
			{
				return GetValue(() => RepoTerm);
			}
			set
			{
				SetValue(() => RepoTerm, value);
			}
		}

		public int FundUsedDays
		{
			get
			{
				return GetValue(() => FundUsedDays);
			}
			set
			{
				SetValue(() => FundUsedDays, value);
			}
		}

		/// <summary>
		/// These date-like values are held as int rather than DateTime. Ordering compares them only
		/// as plain numbers, and turning one into a calendar date is left to callers.
		/// </summary>
		public int FirstExchdate
		{
			get
			{
				return GetValue(() => FirstExchdate);
			}
			set
			{
				SetValue(() => FirstExchdate, value);
			}
		}

		public int RepurchaseDate
		{
			get
			{
				return GetValue(() => RepurchaseDate);
			}
			set
			{
				SetValue(() => RepurchaseDate, value);
			}
		}

		public int SettleEndDate
		{
			get
			{
				return GetValue(() => SettleEndDate);
			}
			set
			{
				SetValue(() => SettleEndDate, value);
			}
		}

		public string OldImpawnCode
		{
			get
			{
				return GetValue(() => OldImpawnCode);
			}
			set
			{
				SetValue(() => OldImpawnCode, value);
			}
		}

		public int ImpawnAmount
		{
			get
			{
				return GetValue(() => ImpawnAmount);
			}
			set
			{
				SetValue(() => ImpawnAmount, value);
			}
		}

		/// <summary>
		/// FunderRatio, ImpawnBalance, Profit, SettleBalance and AssetNetValue are binary
		/// floating-point doubles. Sums of several values may not match decimal figures exactly.
		/// </summary>
		public double FunderRatio
		{
			get
			{
				return GetValue(() => FunderRatio);
			}
			set
			{
				SetValue(() => FunderRatio, value);
			}
		}

		public double ImpawnBalance
		{
			get
			{
				return GetValue(() => ImpawnBalance);
			}
			set
			{
				SetValue(() => ImpawnBalance, value);
			}
		}

		public double Profit
		{
			get
			{
				return GetValue(() => Profit);
			}
			set
			{
				SetValue(() => Profit, value);
			}
		}

		public double SettleBalance
		{
			get
			{
				return GetValue(() => SettleBalance);
			}
			set
			{
				SetValue(() => SettleBalance, value);
			}
		}

		public double AssetNetValue
		{
			get
			{
				return GetValue(() => AssetNetValue);
			}
			set
			{
				SetValue(() => AssetNetValue, value);
			}
		}

		public int OrigEntrustDate
		{
			get
			{
				return GetValue(() => OrigEntrustDate);
			}
			set
			{
				SetValue(() => OrigEntrustDate, value);
			}
		}

		/// <summary>
		/// OrigCbpconferID sits alongside CbpconferID as a separate value. Nothing in this class
		/// links the two or checks that they agree.
		/// </summary>
		public string OrigCbpconferID
		{
			get
			{
				return GetValue(() => OrigCbpconferID);
			}
			set
			{
				SetValue(() => OrigCbpconferID, value);
			}
		}

		public string AgencyNo
		{
			get
			{
				return GetValue(() => AgencyNo);
			}
			set
			{
				SetValue(() => AgencyNo, value);
			}
		}

		public string TraderId
		{
			get
			{
				return GetValue(() => TraderId);
			}
			set
			{
				SetValue(() => TraderId, value);
			}
		}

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

		public string SeatNo
		{
			get
			{
				return GetValue(() => SeatNo);
			}
			set
			{
				SetValue(() => SeatNo, value);
			}
		}

		public string OppoAgency
		{
			get
			{
				return GetValue(() => OppoAgency);
			}
			set
			{
				SetValue(() => OppoAgency, value);
			}
		}

		public string OppoTraderId
		{
			get
			{
				return GetValue(() => OppoTraderId);
			}
			set
			{
				SetValue(() => OppoTraderId, value);
			}
		}

		public string AgencyName
		{
			get
			{
				return GetValue(() => AgencyName);
			}
			set
			{
				SetValue(() => AgencyName, value);
			}
		}

		public string OppoAgencyName
		{
			get
			{
				return GetValue(() => OppoAgencyName);
			}
			set
			{
				SetValue(() => OppoAgencyName, value);
			}
		}

		public string PropStockAccount
		{
			get
			{
				return GetValue(() => PropStockAccount);
			}
			set
			{
				SetValue(() => PropStockAccount, value);
			}
		}

		public string PropSeatNo
		{
			get
			{
				return GetValue(() => PropSeatNo);
			}
			set
			{
				SetValue(() => PropSeatNo, value);
			}
		}

		public string Remark
		{
			get
			{
				return GetValue(() => Remark);
			}
			set
			{
				SetValue(() => Remark, value);
			}
		}

		public string PropAccountName
		{
			get
			{
				return GetValue(() => PropAccountName);
			}
			set
			{
				SetValue(() => PropAccountName, value);
			}
		}

		public int RealDateBack
		{
			get
			{
				return GetValue(() => RealDateBack);
			}
			set
			{
				SetValue(() => RealDateBack, value);
			}
		}

		public string BprInvestorName
		{
			get
			{
				return GetValue(() => BprInvestorName);
			}
			set
			{
				SetValue(() => BprInvestorName, value);
			}
		}

		public string AccountCode
		{
			get
			{
				return GetValue(() => AccountCode);
			}
			set
			{
				SetValue(() => AccountCode, value);
			}
		}

		public string AssetNo
		{
			get
			{
				return GetValue(() => AssetNo);
			}
			set
			{
				SetValue(() => AssetNo, value);
			}
		}

		/// <summary>
		/// BusinessTime is an int like the date fields above, so it carries no time-of-day type or
		/// validation.
		/// </summary>
		public int BusinessTime
		{
			get
			{
				return GetValue(() => BusinessTime);
			}
			set
			{
				SetValue(() => BusinessTime, value);
			}
		}

		/// <summary>
		/// From here to the end, every property is an auto-property outside the base-class storage.
		/// Each *Trans string is set on its own, so changing a raw code such as EntrustType leaves
		/// its paired text unchanged.
		/// </summary>
		public char EntrustType { get; set; }

		public string EntrustPropTrans { get; set; }

		public string EntrustTypeTrans { get; set; }

		public string ExchangeTypeTrans { get; set; }

		public string EntrustBSTrans { get; set; }

		public string EntrustOC { get; set; }

		public string EntrustOCTrans { get; set; }

		public string CoveredFlag { get; set; }

		public string CoveredFlagTrans { get; set; }

		public string HedgeType { get; set; }

		/// <summary>
		/// FexMinVolume is an int auto-property with no range check, so zero or negative values are
		/// accepted as given.
		/// </summary>
		public int FexMinVolume { get; set; }

		/// <summary>
		/// AssetProp is one character, like BprsrcStatus and EntrustBS, but it is stored in its own
		/// field rather than through SetValue.
		/// </summary>
		public char AssetProp { get; set; }
	}
}
