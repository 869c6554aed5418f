/*
 * Holds one static flag that starts true; Set and Reset switch it, and IsSet reports its current
 * value to every caller in the process.
 */
using System.Threading;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    public class ModuleMutexHelper
    {
        private static Mutex mutex = null;
        private static bool _isSet;

        private static bool HasLock = true;
        public static bool IsSet
        {
            get 
            {
                return HasLock;
            }
        }

        public static void Reset()
        {
            HasLock = false;
        }
        public static void Set()
        {
            HasLock = true;
        }
    }
}
