/*
 * Declares an internal class whose constructors and Initialize method have empty bodies, all
 * marked NoInlining so the JIT keeps each as a real call.
 */
using System.Runtime.CompilerServices;

namespace QUABERIX.Component.Information.Utils
{
	internal class RuntimeHelper
	{
		private static bool initialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public RuntimeHelper()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static RuntimeHelper()
		{
		}
	}
}
