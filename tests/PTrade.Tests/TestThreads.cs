using System.Threading;

namespace System.Runtime.CompilerServices
{
    // The compiler's marker for a module initializer (not in .NET Framework 4.8's library).
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace PTrade.Tests
{
    internal static class TestThreads
    {
        // The tests start many stand-in servers and connections whose readers each hold a pool
        // thread; Mono's pool adds threads slowly, so the answers they wait for would be late.
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            ThreadPool.SetMinThreads(200, 200);
            // The shared settings install the container that the bootstrapper would, before any test runs: a
            // test that hands out its own and puts the one before it back then never leaves the placeholder
            // that throws, which the background work of earlier tests (timers, refreshes, pushes) would meet.
            _ = PTradeCore.CoreGlobal.Global;
        }
    }
}
