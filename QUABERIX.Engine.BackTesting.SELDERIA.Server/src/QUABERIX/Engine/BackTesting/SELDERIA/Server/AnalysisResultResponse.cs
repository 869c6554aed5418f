/*
 * Extends CommonResponse so that Newtonsoft.Json maps the JSON "data" object onto
 * AnalysisResultInfo.
 */
using Newtonsoft.Json;
namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class AnalysisResultResponse : CommonResponse
    {
        /// <summary>
        /// 策略归因结果
        /// </summary>
        [JsonProperty("data")]
        public AnalysisResultInfo AnalysisResultInfo { get; set; }
    }
}
