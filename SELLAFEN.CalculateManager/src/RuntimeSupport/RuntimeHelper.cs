/*
 * Declares an internal helper with an empty static Initialize method, empty instance and static
 * constructors, and a private static flag that none of these members touch.
 */
namespace RuntimeSupport
{
	internal class RuntimeHelper
	{
		/// <summary>
		/// NoInlining keeps each call to this method a real call rather than letting the JIT fold
		/// it into the caller.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public RuntimeHelper()
		{
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static RuntimeHelper()
		{
		}

		private static bool initialized;
	}
}
