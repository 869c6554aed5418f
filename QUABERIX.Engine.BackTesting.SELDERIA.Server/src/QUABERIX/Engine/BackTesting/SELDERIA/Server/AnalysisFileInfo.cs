using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// 回测结果
    /// </summary>
    public class AnalysisFileInfo
    {
        /// <summary>
        /// 日志文件
        /// </summary>
        [JsonProperty("analysis_file")]
        public string AnalysisFile { get; set; }
        /// <summary>
        /// 回测结果
        /// </summary>
        [JsonProperty("analysis_result")]
        public string AnalysisResult { get; set; }        
    }
}
