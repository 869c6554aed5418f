/*
 * Carries a fund code as text in a MessageBase subtype, stored through a plain get/set property
 * that checks nothing.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.PBOXFAST.Infrastructure
{
	public class FundMatchMessage : MessageBase
	{
		/// <summary>
		/// Stays null until FundCode is assigned; the setter keeps any string as given, null or
		/// empty included.
		/// </summary>
		private string fundCode;

		public string FundCode
		{
			// NoInlining stops the JIT from inlining the accessor, so each read or write stays a
			// real method call.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return fundCode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				fundCode = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FundMatchMessage()
		{
		}
	}
}
