/*
 * Moves log writing off the calling thread. Each WriteLog call wraps its message, level and
 * location in a LogData and adds it to a shared BlockingCollection. A single background task,
 * started in the static constructor, takes entries off that collection in order and passes them to
 * UcfContext.BizLogger. The level-specific methods and LogException only choose the level or build
 * the message text before delegating to WriteLog.
 */
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public static class LogHelper
    {
        /// <summary>
        /// 异步队列，日志4级打入后台线程异步打印到文件，避免阻塞前台UI线程。
        /// </summary>
        internal class LogData
        {
            public string Msg { get; set; }
            public HSLogLevel level { get; set; }
            public string Location { get; set; }
        }
        static readonly BlockingCollection<LogData> LogCollection = new BlockingCollection<LogData>();
        /// <summary>
        /// 构造函数
        /// </summary>
        static LogHelper()
        {
            // This task starts once, the first time LogHelper is used. GetConsumingEnumerable
            // blocks while the collection is empty, and because adding is never marked complete in
            // this class, the loop runs for the life of the process.
            Task.Run(() =>
            {
                foreach (LogData log in LogCollection.GetConsumingEnumerable())
                {
                    //打印信息
                    try
                    {
                        UcfContext.BizLogger.WriteLog(log.level, log.Location, log.Msg);
                    }
                    catch (Exception)
                    {
                        // A failed write drops only this entry; the loop keeps serving the queue.
                    }
                }
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void WriteLog(string msg, HSLogLevel level, string location = null)
        {
            // Returns as soon as the entry is queued. The entry is written later on the background
            // task, so the caller does not wait on the logger or see errors from the write.
            LogCollection.Add(new LogData { Msg = msg, level = level, Location = location });
        }
        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void LogInfo(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Info, location);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void LogDebug(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Debug, location);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void LogWarn(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Warn, location);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void LogError(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Error, location);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] // 防止 net pdb 代理，从而无法获取正确的方法名
        public static void LogException(this Exception ex, string location = null)
        {
            // Puts the exception type, message and stack trace into one Error entry. ex must be
            // non-null, because its type is read first.
            WriteLog(string.Format("exception type: [{0}], exception message:[{1}], exception stack:[{2}]",
                ex.GetType(), ex.Message, ex.StackTrace), HSLogLevel.Error, location);
        }
    }
}
