/*
 * Plain data holder that pairs a request id and an amount with an ATTradeMonitorItem and a slice
 * index; it has no behaviour.
 */
using System.Runtime.CompilerServices;

namespace SELLAFEN.AlphaTrade
{
    public class ATOrderInfo
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATOrderInfo()
        {
        }

        public int RequestId { get; set; }

        public int EntrustAmount { get; set; }

        public ATTradeMonitorItem Item { get; set; }

        public int SliceIndex { get; set; }
    }
}
