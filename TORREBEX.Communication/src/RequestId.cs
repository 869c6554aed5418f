using System.Threading;

namespace TORREBEX.Communication
{
    /// <summary>Request numbers for asynchronous calls, unique within the process.</summary>
    public static class RequestId
    {
        private static int last;

        public static int New() => Interlocked.Increment(ref last);
    }
}
