/*
 * Holds three settable values for a request tied to a user: a spread type character, a position
 * string and a requested count. The constructor only passes the user to Request, so spreadType
 * starts as '\0', positionStr as null and requestNum as 0.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class HKPriceQryRequest : Request
	{
		char spreadType;
		string positionStr;
		int requestNum;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public HKPriceQryRequest(IUser user)
			: base(user)
		{
		}

		
		
		public char SpreadType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.spreadType;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.spreadType = value;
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
	}
}
