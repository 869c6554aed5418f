/*
 * Holds two shared reader-writer locks, one for batch entrust and one for batch withdraw.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    using System.Threading;
    public class LockResourceManager
    {
        public static ReaderWriterLockSlim BatchEntrustLocker;
        public static ReaderWriterLockSlim BatchWithdrawLocker;

        /// <summary>
        /// Runs once before the class is first used, so both locks exist when read.
        /// </summary>
        static LockResourceManager()
        {
            BatchEntrustLocker = new ReaderWriterLockSlim();
            BatchWithdrawLocker = new ReaderWriterLockSlim();
        }
    }
}
