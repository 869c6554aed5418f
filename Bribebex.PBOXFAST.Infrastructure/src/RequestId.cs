/*
 * Hands out increasing request numbers shared across the process, starting at 100000. The lock
 * gives concurrent callers distinct values: the first call returns 100000 and the next returns
 * 100001.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class RequestId
    {
        public static int New()
        {
            lock (RequestId._instanceLocker)
            {
                return RequestId.RequestIdCount++;
            }
        }

        static RequestId()
        {
            RequestId.RequestIdCount = 100000;
            RequestId._instanceLocker = new object();
        }

        private static int RequestIdCount;

        private static readonly object _instanceLocker;
    }
}
