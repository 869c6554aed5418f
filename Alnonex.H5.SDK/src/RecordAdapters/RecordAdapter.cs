/*
 * Adapts a native CH5IRecord to IRecord. It keeps the owning HsCommMessage only for two uses.
 * Groups created from this record are handed that message. A nonzero native result from RemoveTag,
 * RemoveGroup or CopyFrom becomes H5MessageException, built from that message's last error text,
 * BizID and FunctionID. To walk the record, call BeginTour and then call GetTag repeatedly; each
 * call reports either a plain tag item or a group. Dispose releases only the native record, never
 * the message.
 */
using System;

namespace RecordAdapters
{
    class RecordAdapter : Alnonex.H5.SDK.IRecord, IDisposable
    {
        #region 变量定义
        private h5sdkCSharp.CH5IRecord mgrIRecord;
        /// <summary>
        /// Set by the constructor and passed to every RecordGroup this record creates;
        /// HsCommMessage.GetHead and GetBody pass themselves here.
        /// </summary>
        private Alnonex.H5.SDK.HsCommMessage hsCommMessageProxy = null;

        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="mgrRecord"></param>
        internal RecordAdapter(h5sdkCSharp.CH5IRecord mgrRecord, Alnonex.H5.SDK.HsCommMessage hsCommMessageProxy)
        {
            this.mgrIRecord = mgrRecord;
            this.hsCommMessageProxy = hsCommMessageProxy;
        }
        #endregion
        #region C++接口

        /// <summary>
        /// Only the native record is disposed; the message referenced in hsCommMessageProxy is left
        /// alone.
        /// </summary>
        public void Dispose()
        {
            mgrIRecord.Dispose();
        }

        /// <summary>
        /// Lets CopyFrom on another RecordAdapter reach the native record.
        /// </summary>
        internal h5sdkCSharp.CH5IRecord GetNativeRecord()
        {
            return mgrIRecord;
        }

        #endregion
        #region 普通接口
        public Alnonex.H5.SDK.IHsCommTagItem GetItem(int lTag)
        {

            h5sdkCSharp.CH5IHsCommTagItem item = mgrIRecord.GetItem(lTag);
            if (item != null)
            {
                return new H5TagItems.HsCommTagItemAdapter(item);
            }
            return null;
        }

        /// <summary>
        /// The group shares this record's message, so errors raised inside it report the same
        /// header values.
        /// </summary>
        public Alnonex.H5.SDK.IGroup GetGroup(int lTag)
        {					          
            h5sdkCSharp.CH5IGroup group = mgrIRecord.GetGroup(lTag);
            if (group != null)
            {
                return new GroupWrappers.RecordGroup(group, this.hsCommMessageProxy);
            }
            return null;
        }

        public int GetShift(int lTag)
        {
            return mgrIRecord.GetShift(lTag);
        }

        /// <summary>
        /// Starts the walk that GetTag continues, using the Ex variant that matches GetTagEx.
        /// </summary>
        public void BeginTour()
        {
            mgrIRecord.BeginTourEx();
        }

        /// <summary>
        /// Uses unsafe code so that native GetTagEx can write the tag number and the group flag
        /// into local variables. Results fall into three cases. If a plain item comes back, lTag is
        /// set, the method returns the item, and blIsGoup stays false with groupRef null. If no
        /// item comes back but the flag is set, the method returns null, with lTag, blIsGoup set to
        /// true and groupRef filled in. Otherwise every output keeps its default: 0, false and
        /// null.
        /// </summary>
        public unsafe Alnonex.H5.SDK.IHsCommTagItem GetTag(out int lTag, out bool blIsGoup, out Alnonex.H5.SDK.IGroup groupRef)
        {
            lTag = 0;
            blIsGoup = false;
            groupRef = null;
            ushort myTag = 0;
            bool isGroup=false;
            // A native group object is allocated on every call so that native code has one to fill
            // in. It is only wrapped and returned when the entry is a group.
            h5sdkCSharp.CH5IGroup groupRawPtr = new h5sdkCSharp.CH5IGroup();
            h5sdkCSharp.CH5IHsCommTagItem item = mgrIRecord.GetTagEx(&myTag, &isGroup, groupRawPtr);
            if (item != null)
            {
                // The native ushort tag is widened to int, so the value is always between 0 and
                // 65535.
                lTag = myTag;
                return new H5TagItems.HsCommTagItemAdapter(item);
            }
            else
            {
                if (isGroup)
                {
                    lTag = myTag;
                    blIsGoup = true;
                    groupRef = new GroupWrappers.RecordGroup(groupRawPtr, this.hsCommMessageProxy);
                }
            }
            return null;
        }

        public Alnonex.H5.SDK.IGroup SetGroup(int lTag)
        {
            h5sdkCSharp.CH5IGroup group = mgrIRecord.SetGroup(lTag);
            if (group != null)
            {
                return new GroupWrappers.RecordGroup(group, this.hsCommMessageProxy);
            }
            return null;
        }

        public void RemoveTag(int lTag)
        {
            int nRetVal = mgrIRecord.RemoveTag(lTag);
            if (0 != nRetVal)
            {
                throw new Alnonex.H5.SDK.H5MessageException(nRetVal, hsCommMessageProxy.GetLastErrInfo(), hsCommMessageProxy.BizID, hsCommMessageProxy.FunctionID, 0);
            }
        }

        public void RemoveGroup(int lTag)
        {
            // Like RemoveTag, a nonzero native result is raised as an exception.
            int nRetVal = mgrIRecord.RemoveGroup(lTag);
            if (0 != nRetVal)
            {
                throw new Alnonex.H5.SDK.H5MessageException(nRetVal, hsCommMessageProxy.GetLastErrInfo(), hsCommMessageProxy.BizID, hsCommMessageProxy.FunctionID, 0);
            }
        }

        /// <summary>
        /// The Is* queries below pass the native bool straight through, with no error translation.
        /// </summary>
        public bool IsDouble(int lTag)
        {
            return mgrIRecord.IsDouble(lTag);
        }

        public bool IsExist(int lTag)
        {
            return mgrIRecord.IsExist(lTag);
        }

        public bool IsExistPure(int lTag)
        {
            return mgrIRecord.IsExistPure(lTag);
        }

        public bool IsExistSequence(int lTag)
        {
            return mgrIRecord.IsExistSequence(lTag);
        }

        public void CopyFrom(Alnonex.H5.SDK.IRecord record)
        {
            // Uses an as cast, so a null argument or an IRecord that is not a RecordAdapter throws
            // NullReferenceException rather than InvalidCastException.
            int nRetVal = mgrIRecord.CopyFrom(((record as RecordAdapter).GetNativeRecord()));
            if (0 != nRetVal)
            {
                throw new Alnonex.H5.SDK.H5MessageException(nRetVal, hsCommMessageProxy.GetLastErrInfo(), hsCommMessageProxy.BizID, hsCommMessageProxy.FunctionID, 0);
            }
        }
        #endregion
    }
}
