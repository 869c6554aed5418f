/*
 * Keeps a per-instance list of log entries for an on-screen log and writes each entry to one file
 * logger that all instances share. The static constructor sets up that logger once, with IO type,
 * the "Log" directory and a file level of Warn. AddLog strips line breaks from the message, posts
 * entries below Warn to the UI dispatcher for the bound list, and passes every entry to the shared
 * logger under the Owner name. MaxCount limits the list by clearing it when it is full, not by
 * dropping the oldest entries.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using TORREBEX.Log;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.CommonPlugin.ViewModels
{
    /// <summary>
    /// Log插件
    /// </summary>
    [Export("LogPluginViewModel", typeof(ILogPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LogPluginViewModel : Plugin, ILogPlugin
    {
        /// <summary>
        /// 日志库对象
        /// </summary>
        static IHsLogger s_hsLogger;

        /// <summary>
        /// 初始化日志库对象
        /// </summary>
        static LogPluginViewModel()
        {
            // Runs once for the type, so every instance writes through the same logger, directory
            // and file level.
            s_hsLogger = new HsLogger(HSLogType.IO);
            s_hsLogger.SetLogDir("Log");
            s_hsLogger.SetIoLogLevel(HSLogLevel.Warn);
        }

        /// <summary>
        /// 初始化<see cref="LogPluginViewModel"/> 实例
        /// </summary>
        public LogPluginViewModel()
        {
            LogInfos = new ObservableCollection<LogMessage>();
        }

        /// <summary>
        /// Plain field with no change notification, unlike the GetValue/SetValue properties, so a
        /// binding to Owner is not refreshed when it changes.
        /// </summary>
        string _owner;
        /// <summary>
        /// 获取或设置日志对象名称
        /// </summary>
        public string Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        /// <summary>
        /// 获取或设置使用是否显示时间
        /// </summary>
        public bool ShowDate
        {
            get { return GetValue(() => ShowDate); }
            set { SetValue(() => ShowDate, value); }
        }

        /// <summary>
        /// 获取或设置允许显示的日志数量
        /// <para>如果等于0，则不限制</para>
        /// </summary>
        public int MaxCount
        {
            get { return GetValue(() => MaxCount); }
            set { SetValue(() => MaxCount, value); }
        }

        /// <summary>
        /// 获取或设置显示的日志列表
        /// </summary>
        public ObservableCollection<LogMessage> LogInfos
        {
            get { return GetValue(() => LogInfos); }
            set { SetValue(() => LogInfos, value); }
        }

        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="level">日志级别</param>
        /// <param name="msg">日志消息</param>
        /// <param name="addition">附加消息</param>
        public void AddLog(string msg, HSLogLevel level = HSLogLevel.Info, string addition = null)
        {
            var ss = new LogMessage() { Time = DateTime.Now, Level = level, Message = msg };
            AddLog(ss, addition);
        }
        /// <summary>
        /// 添加日志
        /// </summary>
        /// <param name="msg">日志信息</param>
        /// <param name="addtion">附加信息</param>
        public void AddLog(LogMessage msg, string addtion = null)
        {
            // Changes the caller's LogMessage in place, so both the list and the file get the
            // single-line text.
            msg.Message = msg.Message.Replace("\r", "").Replace("\n", "");
            //将信息显示到界面上
            if (msg.Level < HSLogLevel.Warn)
            {
                // Warn and above are only written to the file, not shown; the list change is
                // queued to the UI thread and happens after AddLog returns.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //当定义了允许显示日志数量且已经大于等于允许显示的日志数量时，清空一次
                    if (MaxCount > 0 && LogInfos.Count >= MaxCount)
                    {
                        LogInfos.Clear();
                    }
                    LogInfos.Add(msg);
                }));
            }
            //日志输出到日志文件中
            if (string.IsNullOrEmpty(addtion))
            {
                s_hsLogger.WriteLog(msg.Level, Owner, msg.Message);
            }
            else
            {
                // The addition becomes a bracketed prefix, so addition "Order" and message "sent"
                // are written as "[Order]sent".
                s_hsLogger.WriteLog(msg.Level, Owner, string.Format("[{0}]{1}", addtion, msg.Message));
            }
        }

        /// <summary>
        /// 清空日志
        /// </summary>
        public void Clear()
        {
            // Queued on the same dispatcher as the adds, so it runs after adds that were posted
            // before it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => LogInfos.Clear()));
        }
    }
}
