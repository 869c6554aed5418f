using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Bribebex.Core
{
    /// <summary>
    /// Keyed queue whose readers block until an entry arrives; adding an existing key replaces its
    /// value in place and does not add another signal count.
    /// </summary>
    public class BlockingDictionary<K, V> : IDisposable
    {
        /// <summary>
        /// To detect redundant calls
        /// </summary>
		private bool disposedValue;
        /// <summary>
        /// Semaphore
        /// </summary>
        private readonly SemaphoreSlim signal;
        /// <summary>
        /// The concurrent dictionary
        /// </summary>
        private readonly ConcurrentDictionary<K, V> dict;
        /// <summary>
        /// Get the count of dictionary
        /// </summary>
        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.dict.Count; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Bribebex.Core.BlockingDictionary"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockingDictionary()
        {
            this.dict = new ConcurrentDictionary<K, V>();
            this.disposedValue = false;
            // The count starts at zero so readers block until the first new key is added; each
            // count stands for one key added and not yet taken.
            this.signal = new SemaphoreSlim(0);
        }
        /// <summary>
        /// Gets the consuming enumerable.
        /// </summary>
        /// <returns>The consuming enumerable.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<V> GetConsumingEnumerable()
        {
            // Never ends by itself; each pass blocks inside TryTake until an entry arrives, so
            // callers must stop enumerating on their own.
            while (true)
            {
                V valueTaken;
                while (this.TryTake(out valueTaken))
                {
                    yield return valueTaken;
                }
            }
        }
        /// <summary>
        /// Adds the or update a specified key and value pair.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddOrUpdate(K key, V value)
        {
            V oldValue;
            // A repeated key must replace the value without releasing the semaphore, so the count
            // keeps matching the number of distinct keys.
            while (!this.dict.TryAdd(key, value))
            {
                // If another thread removed or changed the key between the calls, the loop retries
                // the add or the update.
                if (dict.TryGetValue(key, out oldValue))
                {
                    if (dict.TryUpdate(key, value, oldValue))
                    {
                        return;
                    }
                }
            }
            // Reached only when a new key was added, so each added key releases the semaphore
            // once.
            this.signal.Release();
        }
        /// <summary>
        /// Take a value of specified out parameter.
        /// </summary>
        /// <returns><c>true</c>, if take was tryed, <c>false</c> otherwise.</returns>
        /// <param name="value">Value.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TryTake(out V value)
        {
            // Blocks until at least one key has been added; after the wait the count was taken for
            // one entry.
            this.signal.Wait();
            // Takes whichever key the dictionary enumerates first, so the order of removal is not
            // the order of insertion.
            var key = this.dict.Keys.First();
            if (!this.dict.TryRemove(key, out value))
            {
                // Gives the count back so that a failed removal does not lose one waiting entry.
                this.signal.Release();
                return false;
            }
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                // Disposing the semaphore makes later waits and releases throw, so the queue
                // cannot be used after this.
                this.signal.Dispose();
                this.disposedValue = true;
            }
        }

        #region IDisposable implementation
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
