/*
 * Holds one record from a real-time bond trade query as typed properties. None of the properties
 * has a field of its own: each reads and writes through the GetValue and SetValue helpers
 * inherited from Response. Every accessor passes a lambda that names its own property, so the base
 * class decides how values are keyed, stored and defaulted. Dates, the time and the two amounts
 * are int, and prices and balances are double. Two codes are single chars and every other value is
 * a string.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// Declares no fields or constructors, so all state of an instance lives in what Response
	/// keeps.
	/// </summary>
	public class BondTradeBtjrealtimeQryResponse : Response
	{
		public int InitDate
		{
			// Stops the JIT from ever inlining this accessor. Every getter and setter in the class
			// carries the same attribute, so a new property should copy it to keep them alike.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The lambda refers back to this same property but is handed to GetValue rather
				// than run here. What key it yields, and what comes back for a value never set,
				// rests on Response.
				return GetValue<int>((() => InitDate));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The setter must pass the same lambda as the getter, or reads of this property
				// would not see what was written.
				SetValue((() => InitDate), value);
			}
		}

		/// <summary>
		/// Dates and the time are plain ints, so this class applies no date or time parsing, format
		/// or range check to them.
		/// </summary>
		public int CurrDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>((() => CurrDate));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => CurrDate), value);
			}
		}

		public int CurrTime
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>((() => CurrTime));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => CurrTime), value);
			}
		}

		public string FundAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => FundAccount));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => FundAccount), value);
			}
		}

		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => ExchangeType));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => ExchangeType), value);
			}
		}

		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => StockCode));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => StockCode), value);
			}
		}

		/// <summary>
		/// Typed as a single char, unlike the string code fields around it. Changing the type also
		/// changes the generic argument that GetValue and SetValue receive.
		/// </summary>
		public char EntrustBS
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<char>((() => EntrustBS));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => EntrustBS), value);
			}
		}

		public string EntrustProp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => EntrustProp));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => EntrustProp), value);
			}
		}

		/// <summary>
		/// Prices and balances use double, so sums and comparisons carry binary floating-point
		/// rounding. For example, 0.1 plus 0.2 is not exactly 0.3.
		/// </summary>
		public double EntrustPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>((() => EntrustPrice));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => EntrustPrice), value);
			}
		}

		/// <summary>
		/// Typed as int, so values beyond about 2.1 billion cannot be held, and no check here
		/// guards that range.
		/// </summary>
		public int EntrustAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>((() => EntrustAmount));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => EntrustAmount), value);
			}
		}

		/// <summary>
		/// Stored on its own. Nothing here computes it from EntrustPrice and EntrustAmount or
		/// checks it against their product.
		/// </summary>
		public double EntrustBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>((() => EntrustBalance));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => EntrustBalance), value);
			}
		}

		/// <summary>
		/// Likewise independent of BusinessPrice and BusinessAmount. A caller wanting them
		/// consistent must compare them itself.
		/// </summary>
		public double BusinessBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>((() => BusinessBalance));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => BusinessBalance), value);
			}
		}

		public double BusinessPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>((() => BusinessPrice));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => BusinessPrice), value);
			}
		}

		public int BusinessAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>((() => BusinessAmount));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => BusinessAmount), value);
			}
		}

		/// <summary>
		/// Kept as a string, so identifiers keep any leading zeros or letters exactly as set.
		/// </summary>
		public string EntrustNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => EntrustNo));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => EntrustNo), value);
			}
		}

		public string BusinessId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => BusinessId));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => BusinessId), value);
			}
		}

		public int DateBack
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>((() => DateBack));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => DateBack), value);
			}
		}

		public string AgencyNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => AgencyNo));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => AgencyNo), value);
			}
		}

		public string SettleType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => SettleType));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => SettleType), value);
			}
		}

		public string SettlePeriod
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => SettlePeriod));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => SettlePeriod), value);
			}
		}

		public string OppoAgency
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => OppoAgency));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => OppoAgency), value);
			}
		}

		public string OppoBondInvestorType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => OppoBondInvestorType));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => OppoBondInvestorType), value);
			}
		}

		public string CbpContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => CbpContractId));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => CbpContractId), value);
			}
		}

		public string OppoBrpInvestorName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => OppoBrpInvestorName));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => OppoBrpInvestorName), value);
			}
		}

		public string OppoBondInvestorId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => OppoBondInvestorId));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => OppoBondInvestorId), value);
			}
		}

		public string OppoTraderId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => OppoTraderId));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => OppoTraderId), value);
			}
		}

		/// <summary>
		/// Another single-char code. Its meaning is not interpreted anywhere in this class.
		/// </summary>
		public char BusinessCancelStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<char>((() => BusinessCancelStatus));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => BusinessCancelStatus), value);
			}
		}

		public string StockName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => StockName));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => StockName), value);
			}
		}

		/// <summary>
		/// A new field is added by copying one of these blocks and changing the name in four
		/// places: the property, the getter's generic argument, and both lambdas. Mixing names
		/// between blocks would make one property read or write another's value.
		/// </summary>
		public string PositionStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>((() => PositionStr));
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue((() => PositionStr), value);
			}
		}
	}
}
