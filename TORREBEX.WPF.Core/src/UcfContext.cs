using System;
using TORREBEX.Communication;
using TORREBEX.Log;

namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// The program's shared context: its log, its T2 connection and its message aggregator.
    /// </summary>
    public static class UcfContext
    {
        private static readonly Lazy<IT2DataHandler> t2 = new Lazy<IT2DataHandler>(() => new T2DataHandler());

        /// <summary>The shared T2 handler; the login connects it.</summary>
        public static IT2DataHandler T2 => t2.Value;

        public static MessageAggregator EventAggregator { get; } = new MessageAggregator();

        public static IHsLogger BizLogger => HsLogger.Instance;

        public static PluginOperator PluginOper { get; } = new PluginOperator();

        public static IMC2Subscriber GetSubscriber(string name, int timeout)
        {
            return T2.GetSubscriber(name, timeout);
        }

        public static void LogDebug(string message, string module = null)
        {
            HsLogger.Instance.LogDebug(message, module);
        }

        public static void LogInfo(string message, string module = null)
        {
            HsLogger.Instance.LogInfo(message, module);
        }

        public static void LogWarn(string message, string module = null)
        {
            HsLogger.Instance.LogWarn(message, module);
        }

        public static void LogError(string message, string module = null)
        {
            HsLogger.Instance.LogError(message, module);
        }

        public static void LogException(Exception ex, string module = null)
        {
            HsLogger.Instance.LogException(ex, module);
        }
    }
}
