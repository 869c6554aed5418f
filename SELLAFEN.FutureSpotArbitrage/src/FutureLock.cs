/*
 * Bundles an AutoResetEvent with a FutureEntrustResponse as two public fields.
 */
using SELLAFEN.DataCenter;
using System.Threading;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class FutureLock
    {
        public AutoResetEvent eventset;
        public FutureEntrustResponse key;
    }
}
