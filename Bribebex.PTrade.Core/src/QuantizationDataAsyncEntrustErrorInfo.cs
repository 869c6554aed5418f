namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 异步委托错误信息
    /// </summary>
    public class QuantizationDataAsyncEntrustErrorInfo
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int error_no { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string error_info { get; set; }

        /// <summary>
        /// 功能号
        /// </summary>
        public int function_no { get; set; }

        /// <summary>
        /// 请求编号
        /// </summary>
        public int request_id { get; set; }
    }
}
