/*
 * Holds the factor turnover chart payload for one user and batch, plus a per-year row type
 * carrying a list of turnover means.
 */
using QUABERIX.Component.Alpha.Common;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    /// <summary>
    /// turnover_info is a list of string-keyed maps whose values are lists of string-to-float maps,
    /// so each level is reached by key; the outer list stays empty when the key is absent.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChartOverModel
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
        /// 因子换手率统计信息
        /// </summary>
        [JsonProperty(PropertyName = "turnover_info", Required = Required.Default)]
        public List<SerializableDictionary<string, List<SerializableDictionary<string, float>>>> TurnOverInfos { get; set; }
          = new List<SerializableDictionary<string, List<SerializableDictionary<string, float>>>>();
    }

    /// <summary>
    /// Year arrives as a string here, and each mean is identified only by its position in
    /// TurnoverMeans.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TurnOverInfo
    {
        /// <summary>
        /// 年度
        /// </summary>
        [JsonProperty(PropertyName = "year", Required = Required.Default)]
        public string Year { get; set; }
        /// <summary>
        /// 换手率均值 sd=20%,sd=30%
        /// </summary>
        [JsonProperty(PropertyName = "turnover_mean", Required = Required.Default)]
        public List<float> TurnoverMeans { get; set; } = new List<float>();
    }
}
