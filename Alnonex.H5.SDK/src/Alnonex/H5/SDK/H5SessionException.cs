/*
 * Coded exception for session operations that can also carry a function id. SessionOptionsWrapper
 * throws it with empty text when setting a server address fails.
 */
using System;


namespace Alnonex.H5.SDK
{
    public class H5SessionException : H5Exception
    {
        private Int32 m_FunctionId;

        /// <summary>
        /// FunctionId keeps its default of 0 with this overload.
        /// </summary>
        public H5SessionException(int errorNo, string errorInfo)
            : base(errorNo, errorInfo)   
        {
        }

        /// <summary>
        /// The function id comes first here, before the error code and text.
        /// </summary>
        public H5SessionException(int functionId, int errorNo, string errorInfo)
            : base(errorNo, errorInfo)
        {
            FunctionId = functionId;
        }

        public Int32 FunctionId
        {
            get
            {
                return m_FunctionId;
            }
            set
            {
                m_FunctionId = value;
            }
        }

        public String ToShortString()
        {
            return String.Format("errorno: {0} info: {1}", ErrorNo, ErrorInfo);
        }
    }
}
