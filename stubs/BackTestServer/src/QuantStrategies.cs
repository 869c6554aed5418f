// Stand-in for the quant server's strategies that 025's quant trade tool uploads and reads: the upload
// (QuantizationWeb/StrategyUpload, a multipart form whose file is kept as a new strategy of the session's
// user: named after the file, its text the strategy's code; a form without a file, or an empty one, is
// refused) and the user's strategies (/query/template/strategies), which the add dialog and the restart
// list; a trade added on a strategy reads it back (QuantTrades.cs). The upload sends the file alone, so an
// uploaded strategy takes the plainest kind the add dialog lists and sends: a stock trade's (live, the trade
// list's own default business type), of day frequency (day, as the quant back-tests name it), in the
// dialog's default business mode (auto_quantitative).
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private const string UploadResource = "QuantizationWeb/StrategyUpload";

        private readonly List<JObject> quantStrategies = new List<JObject>();

        /// <summary>Keeps the file of an upload as a strategy of the user, or refuses the upload.</summary>
        private JObject AnswerUpload(HttpListenerRequest request, string user)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var boundary = Regex.Match(request.ContentType ?? "", "boundary=(.+)$").Groups[1].Value;
            foreach (var part in boundary.Length == 0 ? new string[0] : body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var head = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var file = head < 0 ? Match.Empty : Regex.Match(part.Substring(0, head), "filename=\"([^\"]*)\"");
                if (!file.Success) continue;
                var text = part.Substring(head + 4);
                if (text.EndsWith("\r\n")) text = text.Substring(0, text.Length - 2);
                if (text.Length == 0) return Error(1, "empty file " + file.Groups[1].Value);
                lock (strategies)
                {
                    quantStrategies.Add(new JObject
                    {
                        { "id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "name", System.IO.Path.GetFileNameWithoutExtension(file.Groups[1].Value) },
                        { "content", text }, { "user_id", user }, { "update_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                        { "business_type", "live" }, { "frequency", "day" }, { "business_mode", "auto_quantitative" }
                    });
                }
                return Error(0, "");
            }
            return Error(1, "no file in the upload");
        }

        /// <summary>The reply to the strategy list, or null when the path is another.</summary>
        private JObject AnswerStrategies(string path, JObject fields)
        {
            if (path != "query/template/strategies") return null;
            var user = (string)fields["user_id"];
            return Ok("data", new JArray(quantStrategies.Where(s => (string)s["user_id"] == user)));
        }
    }
}
