using System;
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
            // xunit unloads the tests' domain at the end of the run, and Mono's unload aborts the domain's threads and
            // waits for each to leave it: at times it waits for ever, all tests passed (seen in CI, and here on two cores
            // with only the debug tool's queue reader and idle pool threads left). A handler that throws makes Mono keep
            // the domain, which then ends with the process.
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => throw new CannotUnloadAppDomainException("the tests' domain ends with the process");
        }
    }
}
