using System;
using TORREBEX.Log;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// The logging that this assembly's command records call as UcfContext. TORREBEX.WPF.Core, whose
    /// UcfContext serves the rest of the program, builds on this assembly, so it can't be used here;
    /// both write to the program's shared log.
    /// </summary>
    internal static class UcfContext
    {
        public static void LogInfo(string message, string name)
        {
            HsLogger.Instance.LogInfo(message, name);
        }

        public static void LogException(Exception exception, string name)
        {
            HsLogger.Instance.LogException(exception, name);
        }
    }
}
