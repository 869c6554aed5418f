using System;
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// 回测结果目录
    /// </summary>
    public class AnalysisResultInfo
    {
        /// <summary>
        /// 目录名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 目录路径
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// 子目录信息
        /// </summary>
        [JsonProperty("children")]
        public AnalysisResultInfo[] Children { get; set; }
    }
}
