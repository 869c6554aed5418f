using System;
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// 获取回测策略结果
    /// </summary>
    public class StrategyVersion
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        [JsonProperty("business_type")]
        public string BusinessType { get; set; }
        /// <summary>
        /// 策略创建时间
        /// </summary>
        [JsonProperty("create_time")]
        public string CreateTime { get; set; }
        /// <summary>
        /// 策略模板
        /// </summary>
        [JsonProperty("revision")]
        public string Revision { get; set; }
        /// <summary>
        /// 基准指数
        /// </summary>
        [JsonProperty("benchmark")]
        public string Benchmark { get; set; }
        /// <summary>
        /// 策略名称
        /// </summary>
        [JsonProperty("strategy_name")]
        public string StrategyName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty("remark")]
        public string Remark { get; set; }
        /// <summary>
        /// 成分股
        /// </summary>
        [JsonProperty("universe")]
        public string Universe { get; set; }
        /// <summary>
        /// 调仓周期
        /// </summary>
        [JsonProperty("frequency")]
        public string Frequency { get; set; }
        /// <summary>
        /// 策略定义逻辑
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }
        /// <summary>
        /// 回测结束时间
        /// </summary>
        [JsonProperty("end_date")]
        public string End_date { get; set; }
        /// <summary>
        /// 策略版本
        /// </summary>
        [JsonProperty("strategy_version")]
        public string Version { get; set; }
        /// <summary>
        /// 回测开始时间
        /// </summary>
        [JsonProperty("start_date")]
        public string Startdate { get; set; }
        /// <summary>
        /// 回测策略ID
        /// </summary>
        [JsonProperty("strategy_id")]
        public string StrategyId { get; set; }        
    }
}
