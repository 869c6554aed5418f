/*
 * Result type that implements IResponse directly rather than deriving from Response. It declares
 * its own error number and error text next to a string scheme code and a list of PausedSchemeInfo
 * entries.
 */
namespace Bribebex.TradeApi
{
    public class SchemeRecoverOrPauseResponse : IResponse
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
        /// <summary>
        /// 方案代码
        /// </summary>
        private string _schemeCode;
        /// <summary>
        /// 方案代码
        /// </summary>
        public string SchemeCode
        {
            get { return _schemeCode; }
            set { _schemeCode = value; }
        }
        /// <summary>
        /// Null until assigned, since the auto-property has no initializer.
        /// </summary>
        public System.Collections.Generic.List<PausedSchemeInfo> PauseReCntOBJ { get; set; }
    }
}
