/*
 * Represents one row of a swap un-split query: the parent contract with its client and product,
 * the ultra contract and split ids, the security, the trade figures and the split progress. It
 * derives from Response and keeps every value in the base class through GetValue and SetValue,
 * each call keyed by a lambda naming its property, so the class declares no fields. Prices and
 * balances use double; amounts, the date and the counts use int.
 */
namespace Bribebex.TradeApi
{
    using System.Runtime.CompilerServices;

    public class SwapUnSplitQryResponse : Response
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapUnSplitQryResponse()
        {
        }
		
		public string FundAccount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => FundAccount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => FundAccount, value);
			}
		}
		
		/// <summary>
		/// ParentContractId, ParentClientName and ParentProductName are separate strings; nothing
		/// here derives the names from the id, so callers fill all three.
		/// </summary>
		public string ParentContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ParentContractId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ParentContractId, value);
			}
		}
		
		public string ParentClientName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ParentClientName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ParentClientName, value);
			}
		}
		
		public string ParentProductName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ParentProductName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ParentProductName, value);
			}
		}
		
		public string UltraContractId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => UltraContractId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => UltraContractId, value);
			}
		}
		
		public string SplitId
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => SplitId);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => SplitId, value);
			}
		}
		
		/// <summary>
		/// Held as a string, not a char or enum, so the setter accepts any value unchecked.
		/// </summary>
		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => ExchangeType);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => ExchangeType, value);
			}
		}
		
		public string SecurityCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => SecurityCode);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => SecurityCode, value);
			}
		}
		
		public string SecurityName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => SecurityName);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => SecurityName, value);
			}
		}
		
		public string MoneyType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => MoneyType);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => MoneyType, value);
			}
		}
		
		/// <summary>
		/// Also a plain string; the class maps it to no fixed set of sides.
		/// </summary>
		public string OrderSide
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => OrderSide);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => OrderSide, value);
			}
		}
		
		/// <summary>
		/// Stored as a double, so decimal prices pass through binary floating point; none of the
		/// trade figures below is computed from the others.
		/// </summary>
		public double BusinessPrice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => BusinessPrice);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<double>(() => BusinessPrice, value);
			}
		}
		
		/// <summary>
		/// An int, so it holds whole numbers up to 2,147,483,647.
		/// </summary>
		public int TotalBusinessAmount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => TotalBusinessAmount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<int>(() => TotalBusinessAmount, value);
			}
		}
		
		/// <summary>
		/// Kept as given, not derived: a price of 10.5 and an amount of 200 do not set this to
		/// 2100; whatever the caller assigns stays.
		/// </summary>
		public double BusinessBalance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<double>(() => BusinessBalance);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<double>(() => BusinessBalance, value);
			}
		}
		
		/// <summary>
		/// A plain int; the class neither parses nor validates it, so any int is accepted.
		/// </summary>
		public int InitDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => InitDate);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<int>(() => InitDate, value);
			}
		}
		
		/// <summary>
		/// Neither this setter nor SplitCount's compares the two, so a value above SplitCount is
		/// accepted; progress such as 3 of 5 has to be read from both.
		/// </summary>
		public int SplitedCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SplitedCount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<int>(() => SplitedCount, value);
			}
		}
		
		public int SplitCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<int>(() => SplitCount);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<int>(() => SplitCount, value);
			}
		}
		
		/// <summary>
		/// Kept as a string and not derived from the counts; making SplitedCount equal SplitCount
		/// leaves it as it was.
		/// </summary>
		public string SplitStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue<string>(() => SplitStatus);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue<string>(() => SplitStatus, value);
			}
		}
    }
}
