/*
 * Extends CommonResponse with the JSON object "factor_analysis_file", which Newtonsoft.Json maps
 * to AnalysisFileInfo.
 */
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
   public class AnalysisFileResponse : CommonResponse
    {
        [JsonProperty("factor_analysis_file")]
        public AnalysisFileInfo AnalysisFileInfo { get; set; }
    }
}
