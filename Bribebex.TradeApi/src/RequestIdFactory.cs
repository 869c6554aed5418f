/*
 * Issues process-wide request ids counting up from 1. The lock makes the increment and read one
 * step, so concurrent callers never receive the same id.
 */
namespace Bribebex.TradeApi
{
    public static class RequestIdFactory
    {
        private static object sync = new object();

        private static int curRequestId = 0;

        /// <summary>
        /// 创建一个新的RequestId
        /// </summary>
        /// <returns></returns>
        public static int New()
        {
            int newRequestId = 0;
            lock (sync)
            {
                newRequestId = ++curRequestId;
            }
            return newRequestId;
        }
    }
}
