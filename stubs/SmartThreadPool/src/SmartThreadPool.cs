// Stand-in for Amib.Threading (SmartThreadPool): queued work items run on the pool's own threads, higher priority first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Amib.Threading
{
    public delegate void Action();

    public enum WorkItemPriority
    {
        Lowest,
        BelowNormal,
        Normal,
        AboveNormal,
        Highest,
    }

    public interface IWorkItemResult<TResult>
    {
        /// <summary>Waits for the work item and returns its value, or throws what it threw.</summary>
        TResult Result { get; }
    }

    public class WorkItemResultException : Exception
    {
        public WorkItemResultException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class SmartThreadPool
    {
        private const int MaxWorkerThreads = 25;

        private readonly SortedDictionary<WorkItemPriority, Queue<WorkItem>> queues = new SortedDictionary<WorkItemPriority, Queue<WorkItem>>();
        private int threads;
        private int idle;
        private int queued;

        public IWorkItemResult<TResult> QueueWorkItem<TResult>(Func<TResult> func, WorkItemPriority priority)
        {
            var item = new WorkItem<TResult>(func);
            lock (queues)
            {
                if (!queues.TryGetValue(priority, out var queue))
                    queues[priority] = queue = new Queue<WorkItem>();
                queue.Enqueue(item);
                queued++;
                if (idle < queued && threads < MaxWorkerThreads)
                {
                    threads++;
                    new Thread(Work) { IsBackground = true, Name = "SmartThreadPool" }.Start();
                }
                else
                {
                    Monitor.Pulse(queues);
                }
            }
            return item;
        }

        private void Work()
        {
            while (true)
            {
                WorkItem item;
                lock (queues)
                {
                    while (queued == 0)
                    {
                        idle++;
                        Monitor.Wait(queues);
                        idle--;
                    }
                    item = queues.Values.Last(q => q.Count > 0).Dequeue();
                    queued--;
                }
                item.Execute();
            }
        }

        private abstract class WorkItem
        {
            public abstract void Execute();
        }

        private sealed class WorkItem<T> : WorkItem, IWorkItemResult<T>
        {
            private readonly Func<T> func;
            private readonly ManualResetEventSlim done = new ManualResetEventSlim();
            private T value;
            private Exception error;

            public WorkItem(Func<T> func)
            {
                this.func = func;
            }

            public T Result
            {
                get
                {
                    done.Wait();
                    if (error != null)
                        throw new WorkItemResultException("The work item threw an exception.", error);
                    return value;
                }
            }

            public override void Execute()
            {
                try
                {
                    value = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            }
        }
    }
}
