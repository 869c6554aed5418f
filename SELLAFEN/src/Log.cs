using System;
using System.Collections.ObjectModel;
using System.Windows;
using TORREBEX.Log;

namespace SELLAFEN
{
    /// <summary>
    /// A module's log region: AddLog shows a line in the module and writes it to the log file,
    /// AddBackLog writes to the file only.
    /// </summary>
    public class Log : Region
    {
        public Log()
        {
            Logs = new ObservableCollection<LogItem>();
        }

        public ObservableCollection<LogItem> Logs { get; private set; }

        public void AddLog(string message, HSLogLevel level = HSLogLevel.Info)
        {
            var item = new LogItem { Time = DateTime.Now, Level = level, Message = message };
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                Logs.Insert(0, item);
            }
            else
            {
                dispatcher.BeginInvoke(new Action(() => Logs.Insert(0, item)));
            }
            AddBackLog(message, level);
        }

        public void AddBackLog(string message, HSLogLevel level = HSLogLevel.Info)
        {
            SELLAFENUserContext.Logger.WriteLog(level, "SELLAFEN", message);
        }
    }

    /// <summary>One line of a log region.</summary>
    public class LogItem
    {
        public DateTime Time { get; set; }

        public HSLogLevel Level { get; set; }

        public string Message { get; set; }
    }

    /// <summary>Services shared by the SELLAFEN modules.</summary>
    public static class SELLAFENUserContext
    {
        public static IHsLogger Logger
        {
            get { return HsLogger.Instance; }
        }
    }
}
