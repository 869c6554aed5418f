/*
 * Base debugger record, stamped at construction with the current time, the managed thread id, and
 * the current process's id, name and main window title. It is serializable, so remoting passes it
 * by value.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Bribebex.Debug
{
    [System.Serializable]
    public class Record
    {
        public Record()
        {
            Time = DateTime.Now;
            ThreadId = Thread.CurrentThread.ManagedThreadId;

            var process = Process.GetCurrentProcess();
            if (process != null)
            {
                ProcessInfo = new ProcessInfo
                {
                    Id = process.Id,
                    Name = process.ProcessName,
                    Title = process.MainWindowTitle
                };
            }
        }

        public DateTime Time { get; set; }
        public ProcessInfo ProcessInfo { get; set; }
        public int ThreadId { get; set; }
    }
}
