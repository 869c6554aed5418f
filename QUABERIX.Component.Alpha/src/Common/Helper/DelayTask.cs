/*
 * Debounces actions: each call to Excute cancels the token of the previous call, and one
 * background loop, started by the first call, hands every queued action to its own task that
 * sleeps for the delay and runs the action only if no later call arrived meanwhile.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    public class DelayTask
    {
        private readonly TaskScheduler _syncContextTaskScheduler = SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;

        public DelayTask(int excuteDelay = 150)
        {
            _excuteDelay = excuteDelay;
        }

        private int _excuteDelay;
        private bool _firstTask = true;
        private BlockingCollection<KeyValuePair<CancellationTokenSource, Action>> _actions = new BlockingCollection<KeyValuePair<CancellationTokenSource, Action>>();
        private CancellationTokenSource _preToken = new CancellationTokenSource();

        public static DelayTask Main { get; } = new DelayTask(150);

        public void Excute(Action act)
        {
            _preToken?.Cancel();
            CancellationTokenSource cancellationToken = new CancellationTokenSource();
            _actions.Add(new KeyValuePair<CancellationTokenSource, Action>(cancellationToken, act));
            _preToken = cancellationToken;

            if (_firstTask)
            {
                Task.Run(() =>
                {
                    foreach (var item in _actions.GetConsumingEnumerable())
                    {
                        Task.Run(() =>
                        {
                            // With delay 150 and calls at 0 ms and 100 ms, the first item's token
                            // is cancelled at 100 ms, so it returns after its sleep, and only the
                            // second action runs, near 250 ms, on a pool thread.
                            Thread.Sleep(_excuteDelay);
                            // 判断cancel
                            if (item.Key.IsCancellationRequested)
                                return;
                            
                            item.Value.Invoke();
                        });
                    }
                });
            }

            _firstTask = false;
        }
    }
}
