// The two native trader callbacks that SnapshotRecord holds and Callbacks.cs does not declare, and
// the stream resume mode.
using System;

namespace Bribebex.Callbacks.ForQuote
{
    internal delegate void ForQuoteHandler(IntPtr pData);
}

namespace App.Callbacks.BankTransfer
{
    internal delegate void BankToFutureHandler(IntPtr pData);
}

namespace TopicRequests
{
    /// <summary>How a private or public stream is resumed after a reconnect.</summary>
    internal enum TopicRequest
    {
        THOST_TERT_RESTART = 0,
        THOST_TERT_RESUME = 1,
        THOST_TERT_QUICK = 2,
    }
}
