using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Runs an action on a background thread, one run at a time: a Do() made while a run is under
    /// way is merged into a single run that starts when the current one ends.
    /// </summary>
    public class LockActionHelper
    {
        private readonly object locker = new object();
        private readonly Action action;
        private bool running;
        private bool pending;

        public LockActionHelper(Action action)
        {
            this.action = action;
        }

        public void Do()
        {
            lock (locker)
            {
                if (running)
                {
                    pending = true;
                    return;
                }
                running = true;
            }
            Task.Run(() => Run());
        }

        private void Run()
        {
            while (true)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.LogException(ex);
                }
                lock (locker)
                {
                    if (!pending)
                    {
                        running = false;
                        return;
                    }
                    pending = false;
                }
            }
        }
    }
}
