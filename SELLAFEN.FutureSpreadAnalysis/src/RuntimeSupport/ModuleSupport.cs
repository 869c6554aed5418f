/*
 * Declares a module support class whose constructors and Initialize method have empty bodies;
 * NoInlining stops the JIT from inlining these calls.
 */
using System.Runtime.CompilerServices;
namespace RuntimeSupport {
    internal class ModuleSupport {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ModuleSupport() {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ModuleSupport() {
        }
        private static bool initialized = false;
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize() { }
    }
}
