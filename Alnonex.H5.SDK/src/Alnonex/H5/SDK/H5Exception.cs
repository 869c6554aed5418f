/*
 * Exception carrying a numeric error code along with its text. The text also goes to the base
 * Exception, so Message and ErrorInfo hold the same string.
 */
using System;

namespace Alnonex.H5.SDK
{
    public class H5Exception : Exception
    {
        private Int32 m_ErrorNo;
        private String m_ErrorInfo;

        public H5Exception(Int32 errorNo, String errorInfo)
            : base(errorInfo)
        {
            m_ErrorNo = errorNo;
            m_ErrorInfo = errorInfo;
        }

        public Int32 ErrorNo
        {
            get { return m_ErrorNo; }
        }

        public String ErrorInfo
        {
            get { return m_ErrorInfo; }
        }

        /// <summary>
        /// Puts the code and the text on one line; for example, code 5 with text "x" gives
        /// "errorno: 5 info: x".
        /// </summary>
        public String ToShortString()
        {
            return String.Format("errorno: {0} info: {1}", ErrorNo, ErrorInfo);
        }
    }
}
