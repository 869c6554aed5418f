/*
 * Holds a scheme detail number and two flag characters for a request tied to a user. The flags are
 * plain chars with no allowed-value check. If left unset they are '\0' and the detail number is
 * null, since the constructor only forwards the user to Request.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
namespace Bribebex.TradeApi
{
	public class StrategySchemeDetailWithdrawRequest : Request
	{
		string schemeDetailNo;
		char ofFlag;
		char closeFlag;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StrategySchemeDetailWithdrawRequest(IUser user)
			: base(user)
		{
		}

		
		
		public string SchemeDetailNo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.schemeDetailNo;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.schemeDetailNo = value;
			}
		}

		
		
		public char OfFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ofFlag;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ofFlag = value;
			}
		}

		
		
		public char CloseFlag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.closeFlag;

			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.closeFlag = value;
			}
		}
	}
}
