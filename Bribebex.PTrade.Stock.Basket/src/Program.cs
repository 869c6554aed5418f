/*
 * Holds an internal class with a static flag and an empty static method.
 */
namespace Bribebex.PTrade.Stock.Basket
{
    internal class ModuleInitializer
    {
        private static bool initialized;

        /// <summary>
        /// NoInlining keeps calls to this empty method from being inlined away.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal void Initialize()
        { }
    }
}
