using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SELLAFEN.DataCenter
{
    /// <summary>
    /// Runs actions at a time, after a delay or at an interval, on pool threads. Actions added
    /// under a key can be stopped together by that key.
    /// </summary>
    public class ActionTimer
    {
        private readonly Dictionary<string, List<Timeout>> keyed = new Dictionary<string, List<Timeout>>();

        public Timeout AddAction(DateTime time, Amib.Threading.Action action, string key = null, string group = null)
        {
            return Schedule(time - DateTime.Now, state => action(), null, key);
        }

        public Timeout AddAction(DateTime time, Action action, string key)
        {
            return Schedule(time - DateTime.Now, state => action(), null, key);
        }

        public Timeout AddAction(DateTime time, Action<object> action, string key = null, string group = null)
        {
            return Schedule(time - DateTime.Now, action, group, key);
        }

        public Timeout AddOneTimeAction(TimeSpan delay, Action<object> action)
        {
            return Schedule(delay, action, null, null);
        }

        public IntervalTask AddIntervalAction(TimeSpan interval, Amib.Threading.Action action)
        {
            return new IntervalTask(interval, action);
        }

        /// <summary>Cancels the pending actions added under the key or a key that starts with it; returns how many were cancelled.</summary>
        public int StopActions(string key)
        {
            var list = new List<Timeout>();
            lock (keyed)
            {
                if (key == null)
                {
                    return 0;
                }
                foreach (var name in keyed.Keys.Where(k => k.StartsWith(key, StringComparison.Ordinal)).ToList())
                {
                    list.AddRange(keyed[name]);
                    keyed.Remove(name);
                }
            }
            int count = 0;
            foreach (var timeout in list)
            {
                if (!timeout.Cancelled && !timeout.Done)
                {
                    timeout.Cancel();
                    count++;
                }
            }
            return count;
        }

        private Timeout Schedule(TimeSpan delay, Action<object> action, object state, string key)
        {
            var timeout = new Timeout(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, action, state);
            if (key != null)
            {
                lock (keyed)
                {
                    List<Timeout> list;
                    if (!keyed.TryGetValue(key, out list))
                    {
                        keyed[key] = list = new List<Timeout>();
                    }
                    list.RemoveAll(t => t.Done || t.Cancelled);
                    list.Add(timeout);
                }
            }
            return timeout;
        }
    }

    /// <summary>An action that runs at every interval until it expires.</summary>
    public class IntervalTask
    {
        private readonly Timer timer;
        private readonly Amib.Threading.Action action;
        private int running;

        public IntervalTask(TimeSpan interval, Amib.Threading.Action action)
        {
            this.action = action;
            timer = new Timer(Run, null, interval, interval);
        }

        public bool IsExpired { get; private set; }

        public void Expired()
        {
            IsExpired = true;
            timer.Dispose();
        }

        private void Run(object ignored)
        {
            // A run still busy when the next tick comes is not overlapped.
            if (IsExpired || Interlocked.Exchange(ref running, 1) != 0)
            {
                return;
            }
            try
            {
                action();
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
            finally
            {
                Interlocked.Exchange(ref running, 0);
            }
        }
    }
}
