/*
 * Wraps a native answer batch: it reports the message count and wraps a message in HsCommMessage
 * when asked. Once Dispose has released the native batch, the count reads -1 and every message
 * reads null.
 */
using h5sdkCSharp;
using System;
using System.Runtime;

namespace AnsBatchWrappers
{
    internal class AnsBatchWrapper : Alnonex.H5.SDK.IAnsBatch, IDisposable
    {
        private CH5AnsBatch m_Impl;

        public AnsBatchWrapper(CH5AnsBatch o)
        {
            m_Impl = o;
        }

        /// <summary>
        /// -1 marks a wrapper whose native batch has already been released.
        /// </summary>
        public Int32 MessageCount
        {
            get
            {
                if (m_Impl != null)
                {
                    return m_Impl.GetMessageCount();
                }
                return -1;
            }
        }

        /// <summary>
        /// Each call builds a new HsCommMessage wrapper. Null comes back after disposal, or when
        /// the native batch returns no message for that index.
        /// </summary>
        public Alnonex.H5.SDK.IHsCommMessage GetMessage(Int32 index)
        {
            if (m_Impl != null)
            {
                CH5IHsCommMessage msg = m_Impl.GetMessage(index);
                if (msg != null)
                {
                    return new Alnonex.H5.SDK.HsCommMessage(msg);
                }
            }
            return null;
        }

        public void Dispose()
        {
            if (m_Impl != null)
            {
                m_Impl.Release();
                // Clearing the reference makes a second Dispose do nothing instead of releasing
                // the batch again.
                m_Impl = null;
            }
        }
    }
}
