/*
 * Hands out sequential integer IDs under a lock, starting from a seed built from the time the
 * class is first used.
 */
using System;

namespace Bribebex.PTrade.Core
{
    public class TriggerId
    {
        private readonly static object triggerIdLocker = new object();
        /// <summary>
        /// A time of 13:45:07.123 gives a seed of 134507123, and the largest possible seed,
        /// 235959999, fits in an int.
        /// </summary>
        private static int triggerId = int.Parse(DateTime.Now.ToString("HHmmssfff"));

        public static int New()
        {
            int id;

            // The lock makes the read and the increment one step, so callers on different threads
            // never get the same ID.
            lock (triggerIdLocker)
            {
                id = triggerId;
                triggerId++;
            }

            return id;
        }
    }
}
