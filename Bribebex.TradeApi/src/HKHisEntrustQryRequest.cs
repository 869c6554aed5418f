/*
 * Holds the settings for a request tied to a user: a date range, a position string, a requested
 * count, a deliver type and a start date. Each property reads or writes its value with no checks.
 * The user goes only to the base Request constructor, so every value stays at its default (0, null
 * or '\0') until it is set.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using Bribebex.Core;
namespace Bribebex.TradeApi
{
	public class HKHisEntrustQryRequest : Request
	{
		int beginDate;
		int endDate;
		string positionStr;
		int requestNum;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HKHisEntrustQryRequest(IUser user)
			: base(user)
		{
		}

		
		
		public int BeginDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.beginDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.beginDate = value;
			}
		}

		
		
		public int EndDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.endDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.endDate = value;
			}
		}

		
		
		public string PositionStr
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.positionStr;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.positionStr = value;
			}
		}

		
		
		public int RequestNum
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.requestNum;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.requestNum = value;
			}
		}
		/// <summary>
		/// These are auto-properties, unlike the explicit fields above. DeliverType is the null
		/// character '\0' if it is never assigned.
		/// </summary>
		public char DeliverType { get; set; }
		public int StartDate { get; set; }
	}
}
