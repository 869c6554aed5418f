/*
 * Holds an exchange type and a stock code for a request tied to a user, and passes them through
 * plain properties unchanged. Both start as null because the constructor only hands the user to
 * Request.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class MajorShareholderDeleteRequest : Request
	{
		string exchangeType;
		string stockCode;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MajorShareholderDeleteRequest(IUser user)
			: base(user)
		{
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

		
		
		public string StockCode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.stockCode;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.stockCode = value;
			}
		}
	}
}
