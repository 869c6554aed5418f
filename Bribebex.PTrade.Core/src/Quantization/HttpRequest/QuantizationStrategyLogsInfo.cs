/*
 * Response shapes for strategy logs: the wrapper's data list holds entries, each a row number and
 * its log text, with JsonProperty mapping the snake_case JSON keys onto these property names.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    /// <summary>
    /// 策略日志类
    /// </summary>
    public class QuantizationStrategyLogsInfo
    {
        /// <summary>
        /// 日志列表
        /// </summary>
        public List<StrategyLogsInfo> data { get; set; }
    }

    public class StrategyLogsInfo
    {
        /// <summary>
        /// 抽取值标识
        /// </summary>
        [Newtonsoft.Json.JsonProperty("row_num")]
        public int rowNum { get; set; }

        /// <summary>
        /// 日志内容
        /// </summary>
        [Newtonsoft.Json.JsonProperty("log_info")]
        public string logInfo { get; set; }
    }
}
