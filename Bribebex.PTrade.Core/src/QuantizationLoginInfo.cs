using Newtonsoft.Json;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 量化服务器返回的登录信息基类
    /// </summary>
    public class QuantizationLoginInfo
    {
        /// <summary>
        /// ReturnCode starts at -1 so a reply with no returnCode field reads as a connection
        /// timeout rather than success.
        /// </summary>
        public QuantizationLoginInfo()
        {
            ReturnCode = -1;
        }
        /// <summary>
        /// 错误号
        /// 0 正常
        /// -1 连接超时
        /// -2 请求超时
        /// 118
        /// 119
        /// 132
        /// 4200
        /// 4300
        /// 4301
        /// 4302
        /// 4303
        /// 7004
        /// 9884嵌入式终端账号资源受限
        /// 9885嵌入式终端网段受限
        /// 9886嵌入式终端连接数超限
        /// 9887嵌入式终端访问命令受限
        /// </summary>
        [JsonProperty("returnCode")]
        public int ReturnCode { get; set; }
        /// <summary>
        /// 错误词目号：错误词目号
        /// </summary>
        [JsonProperty("errorNo")]
        public string ErrorNo { get; set; }
        /// <summary>
        /// 错误信息：异常信息
        /// </summary>
        [JsonProperty("errorInfo")]
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 操作员编号
        /// </summary>
        [JsonProperty("operator_no")]
        public string OperatorNo { get; set; }
        /// <summary>
        /// 操作员名称
        /// </summary>
        [JsonProperty("operator_name")]
        public string OperatorName { get; set; }
        /// <summary>
        /// 操作站点 
        /// </summary>
        [JsonProperty("operator_station")]
        public string OpStation { get; set; }
    }
}
