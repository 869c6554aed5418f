/*
 * Internal helper whose static Initialize, public constructor and static constructor all have
 * empty bodies; NoInlining keeps each as a real call rather than inlined away.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Algorithm.Internal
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
