/*
 * Pairs a ManualResetEvent, created unsignaled, with an IsSeted flag; Set raises the flag before
 * signaling, and the event then stays signaled.
 */
using System.Threading;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class StockLock
    {
        public ManualResetEvent eventset;
        public bool IsSeted;

        public StockLock()
        {
            IsSeted = false;
            eventset = new ManualResetEvent(false);
        }

        public void Set()
        {
            IsSeted = true;
            eventset.Set();
        }

    }
}
