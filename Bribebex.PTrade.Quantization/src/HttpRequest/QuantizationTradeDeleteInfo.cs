using Newtonsoft.Json;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    /// <summary>
    /// 删除交易脚本实体类
    /// </summary>
    public class QuantizationTradeDeleteInfo
    {
        /// <summary>
        /// 策略id
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 是否是重启策略
        /// </summary>
        public string is_rebuild { get; set; }

        /// <summary>
        /// 重启策略的时间戳
        /// </summary>
        public string rebuild_time { get; set; }

        /// <summary>
        /// Newtonsoft.Json writes this property name as the JSON key, so keep it unchanged. Like
        /// is_rebuild, it is sent as a string rather than a bool.
        /// </summary>
        public string rebuild_delete_persist { get; set; }
    }
}
