/*
 * Declares an internal class with a static initialized flag and an empty Initialize method,
 * instance constructor and static constructor.
 */
namespace Bribebex.PTrade.Swap.Support {
    internal class ModuleSupport {
        private static bool initialized;
        
        /// <summary>
        /// NoInlining keeps Initialize a real call, so the JIT never folds its body into a caller.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Initialize() {
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ModuleSupport() {
        }
        
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ModuleSupport() {
        }
    }
}
