namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// Plain result holder for the quantitative data service startup. The request and publish
    /// stages carry separate error code and detail pairs, and IsInited is set independently of
    /// either code.
    /// </summary>
    public class QuantizationDataServiceResult
    {
        /// <summary>
        /// 初始化完成
        /// </summary>
        public bool IsInited { get; set; }

        /// <summary>
        /// 启动数量化服务错误信息代码
        /// </summary>
        public int RequestModeErrorNo { get; set; }

        /// <summary>
        /// 启动数量化服务错误详细信息
        /// </summary>
        public string RequestModeErrorInfo { get; set; }

        /// <summary>
        /// 发布数量化行情错误信息代码
        /// </summary>
        public int PublishModeErrorNo { get; set; }

        /// <summary>
        /// 发布数量化行情错误详细信息
        /// </summary>
        public string PublishModeErrorInfo { get; set; }
    }
}
