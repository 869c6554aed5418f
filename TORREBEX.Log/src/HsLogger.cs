using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace TORREBEX.Log
{
    public interface IHsLogger
    {
        HSLogLevel IoLogLevel { get; }
        void SetLogDir(string dir);
        void SetIoLogLevel(HSLogLevel level);
        void WriteLog(HSLogLevel level, string name, string message);
        void LogDebug(string message, string name = null);
        void LogInfo(string message, string name = null);
        void LogWarn(string message, string name = null);
        void LogError(string message, string name = null);
        void LogException(Exception ex, string name = null);
        void LogException(Exception ex, string name, HSLogFormat format);
        void LogException(Exception ex, string name, HSLogLevel level);
    }

    /// <summary>
    /// Writes log lines to a daily file, "{dir}/{yyyyMMdd}.log", skipping levels below IoLogLevel.
    /// </summary>
    public class HsLogger : IHsLogger
    {
        private static readonly string[] LevelNames = { "Trace", "Debug", "Log", "Normal", "Info", "Notify", "Operation", "Trade", "Spec", "Success", "Important", "Warn", "Fail", "Error", "Exception", "Fatal" };
        private static readonly Lazy<HsLogger> instance = new Lazy<HsLogger>(() => new HsLogger(HSLogType.FILE));
        private readonly object sync = new object();
        private string dir = "Log";

        public HsLogger(HSLogType type)
        {
            LogType = type;
        }

        /// <summary>The program's shared logger, writing under "Log".</summary>
        public static HsLogger Instance => instance.Value;

        public HSLogType LogType { get; private set; }
        public HSLogLevel IoLogLevel { get; private set; } = HSLogLevel.Trace;
        public string LogDir => dir;
        public string CurrentFile => Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");

        public void SetLogDir(string dir) => this.dir = string.IsNullOrEmpty(dir) ? "Log" : dir;
        public void SetIoLogLevel(HSLogLevel level) => IoLogLevel = level;

        public void WriteLog(HSLogLevel level, string name, string message)
        {
            if (level < IoLogLevel) return;
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}]{2} {3}{4}",
                DateTime.Now, (int)level >= 0 && (int)level < LevelNames.Length ? LevelNames[(int)level] : level.ToString(), string.IsNullOrEmpty(name) ? "" : $" [{name}]", message, Environment.NewLine);
            try
            {
                lock (sync)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(CurrentFile, line, Encoding.UTF8);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        public void LogDebug(string message, string name = null) => WriteLog(HSLogLevel.Debug, name, message);
        public void LogInfo(string message, string name = null) => WriteLog(HSLogLevel.Info, name, message);
        public void LogWarn(string message, string name = null) => WriteLog(HSLogLevel.Warn, name, message);
        public void LogError(string message, string name = null) => WriteLog(HSLogLevel.Error, name, message);
        public void LogException(Exception ex, string name = null) => LogException(ex, name, AltaVelFormat.Default);
        public void LogException(Exception ex, string name, HSLogLevel level) => WriteLog(level == default(HSLogLevel) ? HSLogLevel.Error : level, name, Describe(ex, AltaVelFormat.Default));
        public void LogException(Exception ex, string name, HSLogFormat format) => WriteLog(HSLogLevel.Error, name, Describe(ex, format));

        private static string Describe(Exception ex, HSLogFormat format)
        {
            if (ex == null) return "";
            var text = new StringBuilder();
            if (format.HasFlag(HSLogFormat.Title)) text.Append(ex.GetType().FullName).Append(' ');
            if (format.HasFlag(HSLogFormat.Method) && ex.TargetSite != null) text.Append('@').Append(ex.TargetSite.DeclaringType?.Name).Append('.').Append(ex.TargetSite.Name).Append(' ');
            if (format.HasFlag(HSLogFormat.Text) || format.HasFlag(HSLogFormat.Description)) text.Append(ex.Message);
            if (format.HasFlag(HSLogFormat.Exception)) text.Append(Environment.NewLine).Append(ex);
            return text.ToString().Trim();
        }
    }

    /// <summary>Writes through the shared logger.</summary>
    public static class Log
    {
        public static void Error(string message, Exception ex) => HsLogger.Instance.LogException(ex, message);
    }
}
