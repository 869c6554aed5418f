using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using TORREBEX.Log;

namespace SELLAFEN
{
    /// <summary>Ids of queued events that callers name instead of a number.</summary>
    public enum OEventItemType
    {
        Other = 0
    }

    /// <summary>One queued event: its id, the data it was added with and the action to run.</summary>
    public class OEventItem
    {
        public OEventItem(int id, object data, Action<OEventItem> action)
        {
            Id = id;
            Data = data;
            Action = action;
        }

        public int Id { get; }

        public object Data { get; }

        internal Action<OEventItem> Action { get; }
    }

    /// <summary>
    /// Runs queued actions one after another on its own background thread. An id registered with
    /// RegisterEventOnce holds at most one waiting event: adding it again while one waits is ignored.
    /// </summary>
    public class OEventQueue
    {
        private readonly BlockingCollection<OEventItem> items = new BlockingCollection<OEventItem>();
        private readonly ConcurrentDictionary<int, bool> once = new ConcurrentDictionary<int, bool>();
        private readonly List<Timer> timers = new List<Timer>();

        public OEventQueue()
        {
            Thread worker = new Thread(Run) { IsBackground = true, Name = "OEventQueue" };
            worker.Start();
        }

        public void RegisterEventOnce(int id)
        {
            once[id] = false;
        }

        public void AddEvent(int id, object data, Action<OEventItem> action)
        {
            bool waiting;
            if (once.TryGetValue(id, out waiting))
            {
                if (!once.TryUpdate(id, true, false))
                    return;
            }
            items.Add(new OEventItem(id, data, action));
        }

        public void AddEvent(OEventItemType type, object data, Action<OEventItem> action)
        {
            AddEvent((int)type, data, action);
        }

        public void AddDelayEvent(int id, object data, int delay, Action<OEventItem> action)
        {
            Schedule(() => AddEvent(id, data, action), delay, System.Threading.Timeout.Infinite);
        }

        /// <summary>Adds the event now and again every interval milliseconds (once when interval is 0).</summary>
        public void AddIntervalEvent(int id, object data, int interval, Action<OEventItem> action)
        {
            Schedule(() => AddEvent(id, data, action), 0, interval > 0 ? interval : System.Threading.Timeout.Infinite);
        }

        private void Schedule(Action add, int due, int period)
        {
            lock (timers)
            {
                Timer timer = null;
                timer = new Timer(state =>
                {
                    add();
                    if (period == System.Threading.Timeout.Infinite)
                    {
                        lock (timers)
                        {
                            timers.Remove(timer);
                        }
                        timer.Dispose();
                    }
                }, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                timers.Add(timer);
                timer.Change(due, period);
            }
        }

        private void Run()
        {
            foreach (OEventItem item in items.GetConsumingEnumerable())
            {
                if (once.ContainsKey(item.Id))
                    once[item.Id] = false;
                try
                {
                    item.Action?.Invoke(item);
                }
                catch (Exception ex)
                {
                    HsLogger.Instance.LogException(ex, "OEventQueue");
                }
            }
        }
    }
}
