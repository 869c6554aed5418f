using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 交易脚本日志实体对象
    /// </summary>
    public class QuantizationTradeLogInfo
    {
        /// <summary>
        /// 交易脚本中输出的日志Json数据，存储为JSON字符串
        /// </summary>
        public string logArr { get; set; }

        /// <summary>
        /// 本次拉取的offset偏移量（递增），用于分页
        /// </summary>
        public int offset { get; set; }

    }
}
