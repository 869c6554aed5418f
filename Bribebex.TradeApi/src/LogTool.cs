using TORREBEX.Log;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public class LogTool
    {
        /// <summary>
        /// 协管日志写入队列。
        /// 
        /// 一点备忘：
        ///		列表方法：BlockingCollection
        ///		遍历方法: GetConsumingEnumerable()
        ///		help: Is a wrapper around the IProducerConsumerCollection(Tsource) instance. Defines methods for thread-safe adding (push) and removing (pop) operations.
        /// 在.NET 4之前的版本中，要开发生产者-消费者模式的应用程序，必须管理和维护ProducerConsumerQueue队列。.NET 4中提供了新的同步机制(BlockingCollection)，
        /// 该机制可以简化这种类型应用程序的开发。BlockingCollection类型称为阻塞集合，它具有线程安全的Add和Take方法(可称为推和拉方法)，
        /// 当集合中没有空间了多线程安全的方式将一个对象添加到集合中时，Add方法会将这次的添加操作阻塞在方法里，
        /// 当集合中没有对象了多线程安全的方式移除一个对象时，Take方法也会阻塞在方法里。
        /// </summary>
        private static readonly BlockingCollection<LogEntry> logQueue = new BlockingCollection<LogEntry>();  
		static LogTool()
        {
            // A single background task drains the queue for the life of the process, so entries
            // are written one at a time in the order they were added.
            Task.Run(delegate ()
            {
                // This blocks while the queue is empty. The loop ends only once CompleteAdding is
                // called and the queue is empty.
                foreach (var log in logQueue.GetConsumingEnumerable())
                {

                    try
                    {
                        UcfContext.BizLogger.WriteLog(log.GetLevel(), log.Location, log.GetMessage());    //Level、Msg
                    }
                    catch (Exception)
                    {
                        // A failed write drops only this entry; the loop keeps draining the queue.
                    }
                }
            });
        }

        /// <summary>
        /// <para>方法名：WriteLog</para>
        /// <para>功能：写日志</para>
        /// <para>日期：2017年02月10日</para>
        /// <para>修改备注：无</para>
        /// </summary>
        /// <param name="msg">日志信息</param>
        /// <param name="level">日志等级</param>
        /// <param name="location">日志位置</param> 
        public static void WriteLog(string msg, HSLogLevel level, string location = null)
        {
            // This writes synchronously on the caller's thread and does not go through logQueue.
            UcfContext.BizLogger.WriteLog(level, location, msg);
        }
        /// <summary>
        /// <para>方法名：LogInfo</para>
        /// <para>功能：写普通信息日志</para>
        /// <para>日期：2017年02月10日</para>
        /// <para>修改备注：无</para>
        /// </summary>
        /// <param name="msg">日志信息</param> 
        public static void LogInfo(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Info, location);
        }
        /// <summary>
        /// <para>方法名：LogDebug</para>
        /// <para>功能：写调试日志</para>
        /// <para>日期：2017年02月10日</para>
        /// <para>修改备注：无</para>
        /// </summary>
        /// <param name="msg">日志信息</param> 
        public static void LogDebug(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Debug, location);
        }
        /// <summary>
        /// <para>方法名：LogWarn</para>
        /// <para>功能：写日志错误</para>
        /// <para>日期：2017年02月10日</para>
        /// <para>修改备注：无</para>
        /// </summary>
        /// <param name="msg">日志信息</param> 
        public static void LogWarn(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Warning, location);
        }
        /// <summary>
        /// <para>方法名：LogError</para>
        /// <para>功能：写错误信息日志</para>
        /// <para>日期：2017年02月10日</para>
        /// <para>修改备注：无</para>
        /// </summary>
        /// <param name="msg">日志信息</param> 
        public static void LogError(string msg, string location = null)
        {
            WriteLog(msg, HSLogLevel.Error, location);
        }
        /// <summary>
        /// <para>方法名：LogException</para>
        /// <para>功能：写异常日志</para>
        /// <para>日期：2017年02月10日</para>
        /// <para>修改备注：无</para>
        /// </summary>
        /// <param name="ex">异常对象</param> 
        public static void LogException(Exception ex, string location = null)
        {
            // ex must not be null. StackTrace is null for an exception that was never thrown, so
            // that part of the text comes out empty.
            WriteLog($"exception message is [ {ex.GetType()} ] { ex.Message} at { ex.StackTrace}", HSLogLevel.Error, location);
        }


        /// <summary>
        /// Holds one queued write: the level, the location and the message, matching the arguments
        /// passed to BizLogger.WriteLog.
        /// </summary>
        internal class LogEntry
        {
            private string message;
            public string GetMessage() //Msg
            {
                return this.message;
            }
            public void SetMessage(string i)   //Msg
            {
                this.message = i;
            }
            private HSLogLevel level;
            public HSLogLevel GetLevel() //Level
            {
                return this.level;
            }
            public void SetLevel(HSLogLevel i)   //Level
            {
                this.level = i;
            }
            private string location;
            public string Location
            {
                get
                {
                    return this.location;
                }
                set
                {
                    this.location = value;
                }
            }
        }
    }
}
