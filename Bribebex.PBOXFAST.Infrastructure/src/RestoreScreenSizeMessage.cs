/*
 * Holds a market height as text in a plain class. Unlike the other message types in these files,
 * it does not derive from MessageBase.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.PBOXFAST.Infrastructure
{
	public class RestoreScreenSizeMessage
	{
		/// <summary>
		/// Kept as a string. Nothing here parses or range-checks it, and it stays null until
		/// MarketHeight is set.
		/// </summary>
		private string marketHeight;

		public string MarketHeight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return marketHeight;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				marketHeight = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RestoreScreenSizeMessage()
		{
		}
	}
}
