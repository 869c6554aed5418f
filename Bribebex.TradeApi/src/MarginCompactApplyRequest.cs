/*
 * Holds the values for a request tied to a user: a compact id string, an exchange type, an open
 * date, a stop date, a count of apply days and a compact type character. Each property reads or
 * writes its field directly. The constructor only forwards the user to Request, so the strings
 * start as null, the ints as 0 and the character as '\0'.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public partial class MarginCompactApplyRequest : Request
	{
		string compactIdStr;
		string exchangeType;
		int openDate;
		/// <summary>
		/// No relation between openDate, contStopDate and contractApplyDays is enforced. The stop
		/// date may come before the open date, and the day count may be zero or negative.
		/// </summary>
		int contStopDate;
		int contractApplyDays;
		/// <summary>
		/// This is a single character with no allowed-value check. It is '\0' until assigned.
		/// </summary>
		char compactType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MarginCompactApplyRequest(IUser user)
			: base(user)
		{
		}

		
		
		public string CompactIdStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.compactIdStr;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.compactIdStr = value;
			}
		}

		
		
		public string ExchangeType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exchangeType;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exchangeType = value;
			}
		}

		
		
		public int OpenDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.openDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.openDate = value;
			}
		}

		
		
		public int ContStopDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.contStopDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.contStopDate = value;
			}
		}

		
		
		public int ContractApplyDays
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.contractApplyDays;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.contractApplyDays = value;
			}
		}

		
		
		public char CompactType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.compactType;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.compactType = value;
			}
		}
	}
}
