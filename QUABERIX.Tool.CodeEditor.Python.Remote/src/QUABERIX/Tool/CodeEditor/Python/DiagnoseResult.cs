using System.Collections.Generic;
using Newtonsoft.Json;

namespace QUABERIX.Tool.CodeEditor.Python
{
    /// <summary>检查服务报告的一条问题；行从 1 起。</summary>
    public class DiagnoseResult
    {
        [JsonProperty("message-id")]
        public string MessageId { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("line")]
        public int Line { get; set; }

        [JsonProperty("column")]
        public int Column { get; set; }

        [JsonIgnore]
        public string MessageDetail { get; set; }
    }

    /// <summary>一次检查的结果：被检查的模块与各条问题。</summary>
    public class DiagnoseResultRoot
    {
        public string Module { get; set; }

        public List<DiagnoseResult> Results { get; set; }
    }

    /// <summary>问题编号的类别说明，与错误列表的级别一致。</summary>
    public static class MessageDetail
    {
        public static string GetDetail(string messageId)
        {
            if (string.IsNullOrEmpty(messageId)) return string.Empty;
            if (messageId.StartsWith("forkmessage")) return "警告";
            return messageId.StartsWith("fatal") ? "严重错误" : "错误";
        }
    }
}
