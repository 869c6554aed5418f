using System;

namespace TORREBEX.Log.NLog
{
    /// <summary>Formatted messages through the shared logger.</summary>
    public static class ATrace
    {
        public static void Error(string format, params object[] args) => HsLogger.Instance.LogError(args == null || args.Length == 0 ? format : string.Format(format, args));
    }
}
