using Newtonsoft.Json;
using Python.Runtime;
using System;
using System.Dynamic;
using System.IO;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    /// <summary>
    /// Runs the strategy script in Python (the library named by PYTHONNET_PYDLL) as __main__; the
    /// script reaches the context (quotes, trades, messages) as engine_context and reports through
    /// engine_context.MessageWrapper.SendMessage. The context's stop event interrupts the script.
    /// </summary>
    public partial class RqalphaRunner
    {
        public void Run(StrategyWrapper strategy, RqalphaContext context)
        {
            if (!PythonEngine.IsInitialized)
            {
                PythonEngine.Initialize();
                PythonEngine.BeginAllowThreads();
            }
            using (Py.GIL())
            using (var scope = Py.CreateScope())
            {
                var threadId = PythonEngine.GetPythonThreadID();
                EventHandler<bool> stop = (o, running) => PythonEngine.Interrupt(threadId);
                context.StopRuning += stop;
                try
                {
                    scope.Set("engine_context", context);
                    scope.Set("__name__", "__main__");
                    scope.Set("__file__", strategy.Path);
                    scope.Exec(File.ReadAllText(strategy.Path));
                }
                finally
                {
                    context.StopRuning -= stop;
                }
            }
        }
    }
}
