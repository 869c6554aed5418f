/*
 * Gives each type T one lazily created instance through double-checked locking.
 */
using System;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// 单态对象
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// 锁
        /// </summary>
        private static readonly Object locker;

        /// <summary>
        /// 单态对象
        /// </summary>
        private static T instance;

        public static T Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The first check skips the lock once the instance exists. The second check,
                // inside the lock, stops two threads that both saw null from each creating a T.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new T();
                        }
                    }
                }
                return instance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Singleton()
        {
            locker = new Object();
            instance = null;
        }
    }
}
