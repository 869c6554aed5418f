using System.Runtime.CompilerServices;

namespace Bootstrapping
{
	internal class InitHelper
	{
		private static bool initialized;

		/// <summary>
		/// This is an empty hook, but calling it makes the runtime run this type's static
		/// constructor first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void TriggerStaticInit()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public InitHelper()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static InitHelper()
		{
		}
	}
}
