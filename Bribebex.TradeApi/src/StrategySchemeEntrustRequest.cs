/*
 * Holds the values for a request tied to a user: a strategy number, a parameter string, two dates,
 * a total quota, a scheme name and a list of DayTradeStrategySchemeCodeInfo entries. The
 * constructor creates an empty list so entries can be added right away. Every other field starts
 * at its default, and no property checks its input.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class StrategySchemeEntrustRequest : Request
	{
		int initDate;
		int strategyNo;
		string strategyParam;
		/// <summary>
		/// The list is the only field the constructor creates. The setter accepts any list or null.
		/// Assigning null replaces the empty list, and later Add calls on SchemeCodeInfos would
		/// then throw NullReferenceException.
		/// </summary>
		List<DayTradeStrategySchemeCodeInfo> schemeCodeInfos;
		int validDate;
		/// <summary>
		/// This is a double with no bounds check, so zero or negative quotas are stored as given.
		/// </summary>
		double totalQuota;
		string schemeName;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategySchemeEntrustRequest(IUser user)
			: base(user)
		{
			SchemeCodeInfos = new List<DayTradeStrategySchemeCodeInfo>();
		}

		
		
		public int InitDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.initDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.initDate = value;
			}
		}

		
		
		public int StrategyNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.strategyNo;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.strategyNo = value;
			}
		}

		
		
		public string StrategyParam
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.strategyParam;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.strategyParam = value;
			}
		}

		
		
		public List<DayTradeStrategySchemeCodeInfo> SchemeCodeInfos
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.schemeCodeInfos;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.schemeCodeInfos = value;
			}
		}

		
		
		public int ValidDate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.validDate;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.validDate = value;
			}
		}

		
		
		public double TotalQuota
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.totalQuota;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.totalQuota = value;
			}
		}

		
		
		public string SchemeName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.schemeName;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.schemeName = value;
			}
		}
	}
}
