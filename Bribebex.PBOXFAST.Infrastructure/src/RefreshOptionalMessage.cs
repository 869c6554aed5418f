/*
 * Declares a MessageBase subtype with no members of its own, so whatever an instance conveys comes
 * from its type and MessageBase alone.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.PBOXFAST.Infrastructure
{
	public class RefreshOptionalMessage : MessageBase
	{
		/// <summary>
		/// The parameterless constructor adds no setup, so a new instance holds only the state
		/// MessageBase gives it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public RefreshOptionalMessage()
		{
		}
	}
}
