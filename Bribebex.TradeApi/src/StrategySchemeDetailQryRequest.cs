/*
 * Holds the values for a request tied to a user, built around a strategy number and a scheme
 * number, with further filters such as exchange type, stock code, report number and detail status.
 * Two values use explicit fields with NoInlining accessors and the rest use auto-properties. All
 * start at their defaults.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class StrategySchemeDetailQryRequest : Request
	{
		int strategyNo;
		string schemeNo;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategySchemeDetailQryRequest(IUser user)
			: base(user)
		{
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

		
		
		public string SchemeNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.schemeNo;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.schemeNo = value;
			}
		}
		public string BeginNum { get; set; }
		public string CustCompany { get; set; }
		public string ExchangeType { get; set; }
		public string IpAddress { get; set; }
		public int ReportNo { get; set; }
		public string SchemeDetailNo { get; set; }
		public char SchemeDetailStatus { get; set; }
		public string StockCode { get; set; }
	}
}
