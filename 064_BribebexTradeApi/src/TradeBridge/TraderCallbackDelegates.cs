// The two native trader callbacks that SnapshotRecord holds and Callbacks.cs does not declare, and
// the stream resume mode.
using System;

namespace WE7rAIpYr2wOXbPyO9p
{
    internal delegate void ForQuoteHandler(IntPtr pData);
}

namespace wlmNI5UCwSYG2TLvxnd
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
