/*
 * Extends the coded exception with three unsigned identifiers for the message that failed.
 * RecordGroup fills the first two from its controller message when adding records fails.
 */
using System;

namespace Alnonex.H5.SDK
{
    public class H5MessageException : H5Exception
    {
        private UInt32 m_BizId;
        private UInt32 m_FunctionId;
        private UInt32 m_GroupId;

        /// <summary>
        /// Each identifier defaults to 0 when omitted, so a 0 may mean the caller supplied none.
        /// </summary>
        public H5MessageException(Int32 errorNo, String errorInfo, UInt32 bizID = 0, UInt32 funcId = 0, UInt32 groupId = 0)
            : base(errorNo, errorInfo)
        {
            BizId = bizID;
            FunctionId = funcId;
            GroupId = groupId;
        }

        public UInt32 BizId
        {
            get { return m_BizId; }
            set { m_BizId = value; }
        }

        public UInt32 FunctionId
        {
            get { return m_FunctionId; }
            set { m_FunctionId = value; }
        }

        public UInt32 GroupId
        {
            get { return m_GroupId; }
            set { m_GroupId = value; }
        }

        /// <summary>
        /// Declared without override or new, so it hides the base method of the same name; like
        /// that one, its output leaves out the three identifiers.
        /// </summary>
        public String ToShortString()
        {
            return String.Format("errorno: {0} info: {1}", ErrorNo, ErrorInfo);
        }
    }
}
