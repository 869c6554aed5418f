/*
 * Plain JSON contract classes serialized with Newtonsoft.Json, where each JsonProperty attribute
 * fixes the wire key regardless of the C# property name. The types hold no logic and share no
 * state; they carry a build identifier, strategy listings and details, and log, profile and error
 * payloads. A key missing from the JSON leaves its property at the default, null for strings and
 * zero for numbers.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class BuildData
    {

        /// <summary>
        /// 流水号，唯一标识
        /// </summary>
        [JsonProperty("execute_id")]
        public string ExecuteId { get; set; }
    }

    /// <summary>
    /// Summary row of a strategy; unlike Strategy it carries update_time but has no capital, start
    /// or end time, or content.
    /// </summary>
    public class StrategyList
    {

        [JsonProperty("benchmark")]
        public string Benchmark { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("frequency")]
        public string Frequency { get; set; }

        [JsonProperty("price_impact")]
        public double PriceImpact { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("business_type")]
        public string BusinessType { get; set; }

        /// <summary>
        /// Declared as int, so the JSON must hold a number here rather than true or false.
        /// </summary>
        [JsonProperty("is_encryption")]
        public int IsEncryption { get; set; }

        [JsonProperty("update_time")]
        public string UpdateTime { get; set; }

        [JsonProperty("strategy_type")]
        public int StrategyType { get; set; }

        [JsonProperty("volume_limit")]
        public double VolumeLimit { get; set; }

        [JsonProperty("business_mode")]
        public int BusinessMode { get; set; }
    }

    /// <summary>
    /// Full strategy record; baseCapital, startTime and endTime use camelCase keys while the rest
    /// use snake_case, so the two key styles must be kept as they are for the mapping to work.
    /// </summary>
    public class Strategy
    {

        [JsonProperty("baseCapital")]
        public double BaseCapital { get; set; }

        [JsonProperty("business_mode")]
        public int BusinessMode { get; set; }

        [JsonProperty("startTime")]
        public string StartTime { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("strategy_type")]
        public int StrategyType { get; set; }

        [JsonProperty("is_encryption")]
        public int IsEncryption { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("benchmark")]
        public string Benchmark { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("business_type")]
        public string BusinessType { get; set; }

        [JsonProperty("price_impact")]
        public double PriceImpact { get; set; }

        [JsonProperty("frequency")]
        public string Frequency { get; set; }

        [JsonProperty("endTime")]
        public string EndTime { get; set; }

        [JsonProperty("volume_limit")]
        public double VolumeLimit { get; set; }
    }

    /// <summary>
    /// Log text delivered in pieces: Offset holds the character position reached and IsEnd tells
    /// whether the log has been read to its end.
    /// </summary>
    public class LogResponse : CommonResponse
    {
        /// <summary>
        /// 模拟运行信息日志。
        /// </summary>
        [JsonProperty("data")]
        public string Data { get; set; }

        /// <summary>
        /// 当前偏移所在的字符位置。
        /// </summary>
        [JsonProperty("offset")]
        public int Offset { get; set; }

        /// <summary>
        /// 是否已到结尾。
        /// </summary>
        [JsonProperty("is_end")]
        public bool IsEnd { get; set; }
    }

    /// <summary>
    /// The "strategy" key maps onto a property named Data, and its value stays a raw string, not a
    /// Strategy object.
    /// </summary>
    public class ProfileResponse : CommonResponse
    {
        /// <summary>
        /// Strategy的数据
        /// </summary>
        [JsonProperty("strategy")]
        public string Data { get; set; }
    }

    /// <summary>
    /// Does not derive from CommonResponse and declares its own code and message keys beside file
    /// and data.
    /// </summary>
    public class ErrorLogResponse
    {

        [JsonProperty("file")]
        public string File { get; set; }
        [JsonProperty("code")]
        public int Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("data")]
        public string Data { get; set; }
    }
}
