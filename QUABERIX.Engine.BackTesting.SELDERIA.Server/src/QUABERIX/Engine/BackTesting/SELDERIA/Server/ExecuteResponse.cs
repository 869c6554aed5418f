using Newtonsoft.Json;
namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// Reply to a back-test run request; Code tells whether the run started, and ExecuteId
    /// identifies the run for later log and profiler requests.
    /// </summary>
    public class ExecuteResponse : CommonResponse
    {
        /// <summary>
        /// 获取或设置编码
        /// <para>
        /// -1:执行异常, 0:执行成功, 1:策略不存在
        /// </para>
        /// </summary>
        /// <value>
        /// 编码
        /// </value>
        [JsonProperty("code")]
        public int Code { get; set; }
        /// <summary>
        /// 回测ID
        /// </summary>
        [JsonProperty("execute_id")]
        public string ExecuteId { get; set; }
        /// <summary>
        /// 获取或设置回测地址
        /// </summary>
        /// <value>
        /// 回测地址
        /// </value>
        public string RemoteAddr { get; set; }
        /// <summary>
        /// 获取或设置回测结果路径
        /// </summary>
        /// <value>
        /// 回测结果路径
        /// </value>
        [JsonProperty("file_path")]
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Reply to a run log request; Offset is the log position the server returns, and IsEnd tells
    /// whether the run has finished.
    /// </summary>
    public class ExecuteLogResponse : CommonResponse
    {
        /// <summary>
        /// 是否执行结束
        /// </summary>
        [JsonProperty("is_end")]
        public bool IsEnd { get; set; }
        /// <summary>
        /// 获取或设置日志偏移量
        /// </summary>
        /// <value>
        /// 偏移量
        /// </value>
        [JsonProperty("offset")]
        public int Offset { get; set; }
        /// <summary>
        /// 日志
        /// </summary>
        [JsonProperty("data")]
        public string Data { get; set; }
    }

    /// <summary>
    /// Profiler output for a run, read from the profiler field into Data.
    /// </summary>
    public class ExecuteProfilerResponse : CommonResponse
    {
        /// <summary>
        /// 分析器
        /// </summary>
        [JsonProperty("profiler")]
        public string Data { get; set; }
    }
}
