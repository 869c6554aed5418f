/*
 * Adapts a native repeating group of records to IGroup. Each native record it returns is wrapped
 * in a RecordAdapter that is given the same controller message. The controller is kept for two
 * uses: record adapters receive it, and AddRecords reads its last error text, BizID and FunctionID
 * to build the exception it throws.
 */
using System;
using h5sdkCSharp;
using System.Runtime;
using Alnonex.H5.SDK;
using RecordAdapters;

namespace GroupWrappers
{
    /// <summary>组机制接口</summary>
    internal class RecordGroup : IGroup, IDisposable
    {
        private CH5IGroup m_impl;
        private HsCommMessage m_controller;

        /// <summary>
        /// AddRecords dereferences the controller on failure, so it must not be null when that path
        /// can run.
        /// </summary>
        internal RecordGroup(CH5IGroup self, HsCommMessage controller) {
            m_impl = self;
            m_controller = controller;
        }

        public void Dispose()
        {
            m_impl.Dispose();
        }

        /// <summary>重复组内记录个数</summary>
        public Int32 RecordCount
        {
            get
            {
                return m_impl.GetRecordCount();
            }
        }

        /// <summary>重复组内记录个数</summary>
        [Obsolete("建议使用RecordCount属性获得重复组内记录个数")]
        public Int32 GetRecordCount()
        {
            return m_impl.GetRecordCount();
        }

        /// <summary>获取指定下标的记录</summary>
        /// <param name="index">指定记录的下标，从0开始</param>
        public IRecord GetRecord(Int32 index)
        {
            // The index is zero-based. When the native call gives no record, the result is null
            // rather than an exception.
            CH5IRecord record = m_impl.GetRecord(index);
            if (record != null)
            {
                return new RecordAdapter(record, m_controller);
            }
            return null;
        }

        /// <summary>添加一个记录</summary>
        /// <returns>新记录</returns>
        public IRecord AddRecord()
        {
            // Returns a new adapter over the native record just added, or null if the native side
            // returned none.
            CH5IRecord record = m_impl.AddRecord();
            if (record != null)
            {
                return new RecordAdapter(record, m_controller);
            }
            return null;
        }

        /// <summary>
        /// Unlike AddRecord, this returns no records; callers fetch them afterwards with GetRecord.
        /// </summary>
        public void AddRecords(Int32 count)
        {
            Int32 retCode = m_impl.AddRecords(count);
            // A non-zero native code is thrown as H5MessageException with the controller's last
            // error text; GroupId is left at 0.
            if (retCode != 0)
            {
                throw new H5MessageException(retCode, m_controller.GetLastErrInfo(), m_controller.BizID,
                    m_controller.FunctionID);
            }
        }
    }
}
