/*
 * Carries one JSON payload of user_id, batch_id, four IC series lists and four float summary
 * statistics, mapped by Newtonsoft.Json attributes onto these properties.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    /// <summary>
    /// OptOut serializes every public property that is not marked to be ignored, and
    /// Required.Default on each property lets any key be absent or null without an error.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class ChartICInfoModel
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [JsonProperty(PropertyName = "user_id", Required = Required.Default)]
        public string UserId { get; set; }

        /// <summary>
        /// 回测ID
        /// </summary>
        [JsonProperty(PropertyName = "batch_id", Required = Required.Default)]
        public string BatchId { get; set; }

        /// <summary>
        /// The lists start empty, so a payload that lacks the key leaves an empty list rather than
        /// null, while an explicit JSON null still replaces it.
        /// </summary>
        [JsonProperty(PropertyName = "value_info", Required = Required.Default)]
        public List<ICLineModel> ICLine { get; set; } = new List<ICLineModel>();

        [JsonProperty(PropertyName = "mean_info", Required = Required.Default)]
        public List<ICAvgModel> ICAvg { get; set; } = new List<ICAvgModel>();

        [JsonProperty(PropertyName = "distribute_info", Required = Required.Default)]
        public List<ICDisModel> ICDis { get; set; } = new List<ICDisModel>();

        /// <summary>
        /// A missing key leaves the float at 0, which cannot be told apart from a real zero.
        /// </summary>
        [JsonProperty(PropertyName = "value_mean", Required = Required.Default)]
        public float ValueMean { get; set; }

        [JsonProperty(PropertyName = "value_std", Required = Required.Default)]
        public float ValueStd { get; set; }
        [JsonProperty(PropertyName = "distribute_mean", Required = Required.Default)]
        public float DistributeMean { get; set; }
        [JsonProperty(PropertyName = "distribute_std", Required = Required.Default)]
        public float DistributeStd { get; set; }

        [JsonProperty(PropertyName = "decay_info", Required = Required.Default)]
        public List<ICTimeModel> ICTime { get; set; } = new List<ICTimeModel>();
    }
}
