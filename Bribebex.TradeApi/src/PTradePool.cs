/*
 * Keeps a thread-safe, size-capped stack of disposable objects for reuse. Pop returns a pooled
 * item, or the default value when the pool is empty. Push keeps an item until the cap is reached
 * and disposes it after that. Dispose empties the pool and disposes every item. A static helper
 * uses one such pool to recycle T2UnPacker instances: it reopens a pooled one on the new buffer,
 * or builds a fresh one when none is left.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易连接对象池
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class PTradePool<T> where T : IDisposable
    {
        public PTradePool()
        {
            m_allocateCount = 4000;

            m_Stack = new ConcurrentStack<T>();
        }
        public PTradePool(int maxCount)
        {
            m_allocateCount = 4000;

            // The given maxCount replaces the 4000 default and caps how many items Push will keep.
            m_allocateCount = maxCount;

            m_Stack = new ConcurrentStack<T>();
        }
        int m_allocateCount = 0;
        ConcurrentStack<T> m_Stack = null;

        public int GetCount()
        {
            return m_Stack.Count;
        }
        
        /// <summary>
        /// 获得连接
        /// </summary>
        /// <returns></returns>
        public T Pop()
        {
            T result;
            if (m_Stack.TryPop(out result))
            {
                return result;
            }
            else
            {
                // An empty pool yields default(T), which is null for reference types, so callers
                // must then create their own item.
                return default(T);
            }
        }
        
        /// <summary>
        /// 释放连接
        /// </summary>
        /// <param name="item"></param>
        public void Push(T item)
        {
            if (item != null)
            {
                if (m_Stack.Count < m_allocateCount)
                {
                    m_Stack.Push(item);
                }
                else
                {
                    item.Dispose();
                }
            }
        }

        public void Dispose()
        {
            T item;
            while (m_Stack.TryPop(out item))
            {
                item.Dispose();
            }
            // Once the stack is set to null, the pool can no longer be used, and any later call on
            // this instance reaches a null stack.
            m_Stack = null;
        }
    }

    /// <summary>
    /// HSUCF解包对象池
    /// </summary>
    public static class PTradeT2UnpackerTool
    {
        /// <summary>
        /// One shared pool with the default cap of 4000 serves all callers.
        /// </summary>
        private static readonly PTradePool<TORREBEX.Communication.T2UnPacker> t2UnpackerPool = new PTradePool<TORREBEX.Communication.T2UnPacker>();


        public static TORREBEX.Communication.IT2UnPacker GetT2UnPacker(byte[] buffer)
        {
            TORREBEX.Communication.T2UnPacker unPacker = null;
            unPacker = t2UnpackerPool.Pop();
            if (unPacker != null)
            {
                unPacker.Open(buffer);
                return unPacker;
            }
            return new TORREBEX.Communication.T2UnPacker(buffer);
        }



        public static void ReleaseT2UnPacker(TORREBEX.Communication.IT2UnPacker unPacker)
        {
            if (unPacker != null)
            {
                // The cast requires a concrete T2UnPacker, such as one handed out by
                // GetT2UnPacker.
                t2UnpackerPool.Push((TORREBEX.Communication.T2UnPacker)unPacker);
            }
        }
    }
}
