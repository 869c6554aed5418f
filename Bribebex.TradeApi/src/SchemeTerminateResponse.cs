namespace Bribebex.TradeApi
{
    /// <summary>
    /// Derives from Response yet declares its own ErrorNo and ErrorInfo, which hide any inherited
    /// members of the same name.
    /// </summary>
    public class SchemeTerminateResponse : Response
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        private int _errorNo;
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorNo
        {
            get { return _errorNo; }
            set { _errorNo = value; }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        private string _errorInfo;
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo
        {
            get { return _errorInfo; }
            set { _errorInfo = value; }
        }
    }
}
