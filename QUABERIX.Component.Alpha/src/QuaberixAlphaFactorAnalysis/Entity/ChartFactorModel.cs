/*
 * Holds the factor-correlation chart payload as JSON: a user and batch pair plus two series, one
 * of dated self-correlation values and one of per-year style-factor correlations. Newtonsoft.Json
 * binds each property by the snake_case key in its JsonProperty, so renaming a C# property leaves
 * the mapping intact but changing a key breaks it. Both list properties start as empty lists, so a
 * payload that omits them still leaves non-null collections to iterate.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    /// <summary>
    /// OptIn means only members marked JsonProperty are read or written; Required.Default lets
    /// every key be absent, in which case the strings stay null and the lists keep their empty
    /// initial value.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChartFactorModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }
        /// <summary>
        /// 批次ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BatchId { get; set; }
        /// <summary>
        /// 自相关系数
        /// </summary>
        [JsonProperty(PropertyName = "self_correlation", Required = Required.Default)]
        public List<CorrelationInfo> CorrelationInfos { get; set; } = new List<CorrelationInfo>();
        /// <summary>
        /// 风格相关系数
        /// </summary>
        [JsonProperty(PropertyName = "style_correlation", Required = Required.Default)]
        public List<StatisticInfo> StatisticInfos { get; set; } = new List<StatisticInfo>();
    }

    /// <summary>
    /// 自相关系数
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CorrelationInfo
    {
        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty(PropertyName = "datetime", Required = Required.Default)]
        public string DateTime { get; set; }
        /// <summary>
        /// 自相关系数
        /// </summary>
        [JsonProperty(PropertyName = "correlation_value", Required = Required.Default)]
        public float CorrelationValue { get; set; }
    }

    /// <summary>
    /// 风格相关系数统计
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StatisticInfo
    {
        /// <summary>
        /// 日期
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public int DateTime { get; set; }
        /// <summary>
        /// 风格因子
        /// </summary>
        [JsonProperty(PropertyName = "style_factor", Required = Required.Default)]
        public string StyleFactor { get; set; }
        /// <summary>
        /// 相关系数
        /// </summary>
        [JsonProperty(PropertyName = "correlation_value", Required = Required.Default)]
        public float CorrelationValue { get; set; }
    }
}
