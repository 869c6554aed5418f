using Alnonex.H5.SDK;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// 与服务器交互的返回数据对象。
    /// </summary>
    public class OperateReply
    {
        /// <summary>
        /// 是否有错误
        /// </summary>
        public bool HasError { get; set; }
        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrorNo { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 服务器返回的消息
        /// </summary>
        public IHsCommMessage HsCommMessage { get; set; }
    }
}
