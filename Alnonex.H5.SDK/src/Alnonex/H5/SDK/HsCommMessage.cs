/*
 * Wraps one native CH5IHsCommMessage and exposes it through IHsCommMessage. Each accessor that
 * returns a sub-object (tag item, result set, group, head or body record) wraps the native result
 * in a new adapter object, and returns null when the native call returns null. Groups and records
 * are given this message, so that their own failures can report its last error text, BizID and
 * FunctionID. Every mutating call that gets a nonzero int back from native code throws
 * H5MessageException with that code. Dispose clears the native message and then releases it.
 */
using System;
using System.Text;
using ResultSetAdapters;
using H5TagItems;
using GroupWrappers;
using RecordAdapters;

namespace Alnonex.H5.SDK
{
    public class HsCommMessage : IHsCommMessage, IDisposable
    {
        #region 属性定义

        #region 成员变量
        /// <summary>
        /// 请求信息指针
        /// </summary>
        private h5sdkCSharp.CH5IHsCommMessage mgrHsCommMessage;
        #endregion

        /// <summary>
        /// 功能号
        /// </summary>
        public uint FunctionID
        {
            get
            {
                // The native value is cast to uint on every read; nothing is cached in this
                // wrapper, so the header always reflects the latest SetFunction call.
                return (uint)mgrHsCommMessage.GetFunction();
            }
            set
            {
                mgrHsCommMessage.SetFunction(value);
            }
        }

        /// <summary>
        /// 包类型
        /// </summary>
        public uint PacketType
        {
            get
            {
                return (uint)mgrHsCommMessage.GetPacketType();
            }
            set
            {
                mgrHsCommMessage.SetPacketType(value);
            }
        }

        /// <summary>
        /// 业务编号
        /// </summary>
        public uint BizID
        {
            get
            {
                return (uint)mgrHsCommMessage.GetBizID();
            }
            set
            {
                mgrHsCommMessage.SetBizID(value);
            }
        }

        /// <summary>
        /// 报文头的错误码
        /// </summary>
        public uint ErrorNo
        {
            get
            {
                // Reads the header error code from header tag 19 at value index 0, through the
                // same native GetItem that the public GetItem uses, and casts it to uint.
                return (uint)mgrHsCommMessage.GetItem(19).GetInt32(0);
            }
        }

        /// <summary>
        /// 报文头的错误信息
        /// </summary>
        public String ErrorInfo
        {
            get
            {
                // Reads the header error text from tag 20 at index 0, in the same way as ErrorNo.
                return mgrHsCommMessage.GetItem(20).GetString(0);
            }
        }



        #endregion

        #region 基本方法
        /// <summary>
        /// A new HsCommTagItemAdapter is created on each call, so two calls for the same tag give
        /// two different wrapper objects over the native item.
        /// </summary>
        public IHsCommTagItem GetItem(int fieldTag)
        {
            h5sdkCSharp.CH5IHsCommTagItem tag = mgrHsCommMessage.GetItem(fieldTag);

            if (tag != null)
                return new HsCommTagItemAdapter(tag);

            return null;
        }

        public IBizResultSet GetBizResultSet(int fieldTag)
        {
            h5sdkCSharp.CH5IBizResultSet bizResultSet = mgrHsCommMessage.GetBizResultSet(fieldTag);

            if (bizResultSet != null)
            {
                return new BizResultSetAdapter(bizResultSet);
            }

            return null;
        }

        /// <summary>
        /// The native call returns an int, and any nonzero value counts as present.
        /// </summary>
        public bool IsExist(int fieldTag)
        {
            return mgrHsCommMessage.IsExist(fieldTag) != 0;
        }

        /// <summary>
        /// A nonzero native result is raised as H5MessageException with the native code, the last
        /// error text, the current BizID and FunctionID, and 0 as the final argument; the same
        /// pattern is repeated in SetBuffer, AddTimeStamp, AddTrack and AddIntTrack.
        /// </summary>
        public void RemoveTag(int fieldTag)
        {
            int nRetVal = mgrHsCommMessage.RemoveTag(fieldTag);
            if (0 != nRetVal)
            {
                throw new H5MessageException(nRetVal, GetLastErrInfo(),BizID,FunctionID,0);
            }
        }

        /// <summary>
        /// The group is handed this message, so its errors can be reported with this message's
        /// header values; GetGroup below does the same for an existing group.
        /// </summary>
        public IGroup SetGroup(int groupTag)
        {
            h5sdkCSharp.CH5IGroup group = mgrHsCommMessage.SetGroup(groupTag);
            if (group != null)
            {
                return new RecordGroup(group,this);
            }
            return null;
        }

        public IGroup GetGroup(int groupTag)
        {
            h5sdkCSharp.CH5IGroup group = mgrHsCommMessage.GetGroup(groupTag);
            if (group != null)
            {
                return new RecordGroup(group,this);
            }
            return null;
        }

        public void SetBuffer(byte[] msgBuffer)
        {
            // The whole array is passed, using its full Length; a null msgBuffer throws
            // NullReferenceException before any native call is made.
            int nRetVal = mgrHsCommMessage.SetBuffer(msgBuffer, msgBuffer.Length);
            if (0 != nRetVal)
            {
                throw new H5MessageException(nRetVal, GetLastErrInfo(), BizID, FunctionID, 0);
            }
        }
        public byte[] GetBuffer()
        {
            return mgrHsCommMessage.GetBuffer();
        }

        public void AddTimeStamp(string timeStamp)
        {
            int nRetVal = mgrHsCommMessage.AddTimeStamp(timeStamp);
            if (0 != nRetVal)
            {
                throw new H5MessageException(nRetVal, GetLastErrInfo(), BizID, FunctionID, 0);
            }
        }

        public void AddTrack(string track)
        {
            int nRetVal = mgrHsCommMessage.AddTrack(track);
            if (0 != nRetVal)
            {
                throw new H5MessageException(nRetVal, GetLastErrInfo(), BizID, FunctionID, 0);
            }
        }

        public void AddIntTrack(int track)
        {
            int nRetVal = mgrHsCommMessage.AddIntTrack(track);
            if (0 != nRetVal)
            {
                throw new H5MessageException(nRetVal, GetLastErrInfo(), BizID, FunctionID, 0);
            }
        }

        /// <summary>
        /// The head and body records are wrapped with a reference to this message, so a
        /// RecordAdapter failure reports this message's BizID and FunctionID.
        /// </summary>
        public IRecord GetHead()
        {
            h5sdkCSharp.CH5IRecord iRecord =mgrHsCommMessage.GetHead();
            if (iRecord != null)
            {
                return new RecordAdapter(iRecord,this);
            }
            return null;
        }

        public IRecord GetBody()
        {
            h5sdkCSharp.CH5IRecord iRecord = mgrHsCommMessage.GetBody();
            if (iRecord != null)
            {
                return new RecordAdapter(iRecord,this);
            }
            return null;
        }

        /// <summary>
        /// The returned wrapper owns the native message that Clone produced, and disposing that
        /// wrapper releases it; Duplicate below follows the same pattern.
        /// </summary>
        public IHsCommMessage Clone()
        {
            h5sdkCSharp.CH5IHsCommMessage hsMessage = mgrHsCommMessage.Clone();
            if (hsMessage != null)
            {
                return new HsCommMessage(hsMessage);
            }
            return null;
        }

        public IHsCommMessage Duplicate()
        {
            h5sdkCSharp.CH5IHsCommMessage hsMessage = mgrHsCommMessage.Duplicate();
            if (hsMessage != null)
            {
                return new HsCommMessage(hsMessage);
            }
            return null;
        }

        public void CopyFrom(IHsCommMessage hsMessage)
        {
            // The argument is cast to HsCommMessage. Another IHsCommMessage implementation throws
            // InvalidCastException, and null throws NullReferenceException at GetNativeMessage.
            int nRetVal = mgrHsCommMessage.CopyFrom(((HsCommMessage)hsMessage).GetNativeMessage());
            if (0 != nRetVal)
            {
                throw new H5MessageException(nRetVal, mgrHsCommMessage.GetLastErrInfo(), BizID, FunctionID, 0);
            }
        }

        public void Clear()
        {
            mgrHsCommMessage.Clear();
        }

        public string GetLastErrInfo()
        {
            return mgrHsCommMessage.GetLastErrInfo();
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to it fails to compile; the body
        /// only delegates to the static native lookup.
        /// </summary>
        [System.Obsolete("请使用IH5SdkAdapter的H5GetErrorStringByErrorNo方法获取错误信息", true)]
        public string H5GetErrorStringByErrorNo(int errorNo)
        {
            return h5sdkCSharp.CPH5Interface.H5GetErrorStringByErrorNo(errorNo);
        }

        #endregion

        #region 构造和析构函数
        /// <summary>
        /// 初始化HsCommMessage
        /// </summary>
        public HsCommMessage()
        {
            // The public constructor creates a fresh native message owned by this wrapper.
            mgrHsCommMessage = new h5sdkCSharp.CH5IHsCommMessage();
        }

        /// <summary>
        /// Adopts a native message that already exists, as Clone and Duplicate do; Dispose on this
        /// wrapper will release it.
        /// </summary>
        internal HsCommMessage(h5sdkCSharp.CH5IHsCommMessage mgrHsCommMessage)
        {
            this.mgrHsCommMessage = mgrHsCommMessage;
        }

        public void Dispose()
        {
            // The message is cleared before the native object is disposed.
            mgrHsCommMessage.Clear();
            mgrHsCommMessage.Dispose();
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// Exposes the native message so that CopyFrom on another instance can pass it to native
        /// code.
        /// </summary>
        internal h5sdkCSharp.CH5IHsCommMessage GetNativeMessage()
        {
            return mgrHsCommMessage;
        }
        #endregion
    }
}
