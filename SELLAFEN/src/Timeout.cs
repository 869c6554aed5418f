using System;
using System.Threading;

namespace SELLAFEN
{
    /// <summary>An action that runs once after a delay unless it is cancelled first.</summary>
    public class Timeout
    {
        private readonly Timer timer;
        private readonly Action<object> action;
        private readonly object state;
        private int finished;

        public Timeout(TimeSpan delay, Action<object> action, object state)
        {
            this.action = action;
            this.state = state;
            timer = new Timer(Run, null, delay, System.Threading.Timeout.InfiniteTimeSpan);
        }

        public bool Cancelled { get; private set; }

        public bool Done { get; private set; }

        public void Cancel()
        {
            if (Interlocked.Exchange(ref finished, 1) == 0)
            {
                Cancelled = true;
                timer.Dispose();
            }
        }

        private void Run(object ignored)
        {
            if (Interlocked.Exchange(ref finished, 1) != 0)
            {
                return;
            }
            timer.Dispose();
            try
            {
                action(state);
            }
            catch (Exception ex)
            {
                SELLAFENUserContext.Logger.LogException(ex);
            }
            finally
            {
                Done = true;
            }
        }
    }
}
