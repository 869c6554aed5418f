using System;

namespace TORREBEX.Communication
{
    /// <summary>A request could not be packed, or a packet could not be read.</summary>
    public class T2PackerException : Exception
    {
        public T2PackerException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    /// <summary>A message could not be sent, or its answer did not come.</summary>
    public class T2CommunicationException : Exception
    {
        public T2CommunicationException(int functionNo, int returnCode, int errorNo, string errorInfo)
            : base($"{functionNo}-{errorNo}-{errorInfo}")
        {
            FunctionNo = functionNo;
            ReturnCode = returnCode;
            ErrorNo = errorNo;
            ErrorInfo = errorInfo;
        }

        public int FunctionNo { get; private set; }
        public int ReturnCode { get; private set; }
        public int ErrorNo { get; private set; }
        public string ErrorInfo { get; private set; }
    }
}
