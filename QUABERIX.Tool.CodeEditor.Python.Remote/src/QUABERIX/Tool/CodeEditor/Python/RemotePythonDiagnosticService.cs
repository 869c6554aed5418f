/*
 * Builds the editor's error list for Python source from a remote check. GetDiagnostics waits half
 * a second, then fetches the raw report through GetContent. It parses the report as a JSON array
 * whose string items each hold one diagnostic in JSON. It keeps only items whose MessageId starts
 * with "forkmessage", sorts them by line and converts them to ErrorListItem entries. Initialize
 * must run first so the client exists. Cancellation, an empty array, or any transport or parsing
 * failure returns an empty sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using QUABERIX.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RemoteServiceClient;
using ServiceRequests;

namespace QUABERIX.Tool.CodeEditor.Python
{
    public class RemotePythonDiagnosticService : IDiagnosticService
    {
        private ServiceHttpClient m_Service;

        public override IEnumerable<ErrorListItem> GetDiagnostics(string source, CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                {
                    return Enumerable.Empty<ErrorListItem>();
                }

                // If cancellation is requested within this half second, the call stops before any
                // request goes out.
                Thread.Sleep(500);

                if (token.IsCancellationRequested)
                {
                    return Enumerable.Empty<ErrorListItem>();
                }

                var content = GetContent(source, token);

                if (content == null || token.IsCancellationRequested)
                    return Enumerable.Empty<ErrorListItem>();

                var root = new DiagnoseResultRoot {Results = new List<DiagnoseResult>()};

                var ja = JArray.Parse(content);

                //报告全部通过
                if (ja == null || ja.Count == 0)
                {
                    return Enumerable.Empty<ErrorListItem>();
                }

                // Module takes the first element's string value; that element then goes through
                // the loop below like every other item.
                root.Module = ja.Children().First().Value<string>();

                foreach (var item in ja)
                {
                    //只处理内容,forkmessage
                    if (item.Type != JTokenType.String)
                        continue;

                    // Items arrive with single quotes, which Json.NET reads as string delimiters
                    // directly, so apostrophes and quotes inside a message are kept as they are.
                    // An item that still fails to parse is skipped below.
                    var strRes = item.Value<string>();

                    DiagnoseResult res = null;
                    try
                    {
                        // An item that is not valid diagnostic JSON throws here and is left null,
                        // so one bad item does not drop the rest of the report.
                        res = JsonConvert.DeserializeObject<DiagnoseResult>(strRes);
                    }
                    catch
                    {
                    }

                    if (res == null)
                    {
                        continue;
                    }

                    if (!res.MessageId.StartsWith("forkmessage"))
                    {
                        continue;
                    }

                    //行是从1开始，这个行也是1开始的，但是代码是从零开始的，所以这里减一
                    res.Line -= 1;

                    res.MessageDetail = MessageDetail.GetDetail(res.MessageId);

                    root.Results.Add(res);
                }

                root.Results.Sort((a, b) => a.Line - b.Line);

                // Line + 1 restores the service's one-based line, and the zero-based Line is
                // passed as well. The severity is chosen from the message id prefix.
                return
                    from a in root.Results
                    select new ErrorListItem(
                        a.MessageId.StartsWith("forkmessage")
                            ? ErrorSeverity.Warning
                            : a.MessageId.StartsWith("fatal")
                                ? ErrorSeverity.Fatal
                                : ErrorSeverity.Erroe, a.MessageId + ":" + a.Message,
                        a.Line + 1, a.Column, a.Line, 0);
            }
            catch (Exception)
            {
                return Enumerable.Empty<ErrorListItem>();
            }
        }

        public override void Initialize(CodeEditor owner)
        {
            IsEnabled = true;

            if (m_Service == null)
            {
                m_Service = new ServiceHttpClient("RemotePythonService");
                var tokenString = owner.GetPluginConfig("RemotePythonService_Diagnostic",
                    "Domain");
                var softName = owner.GetPluginConfig("RemotePythonService_Diagnostic",
                    "SoftName");
                m_Service.Configure(tokenString, softName);
            }
        }

        public override void UnInitialize()
        {
            IsEnabled = false;
        }

        public override bool Supportlanguage(string language)
        {
            return language == "python";
        }

        private string GetContent(string source, CancellationToken token)
        {
            try
            {
                // The raw source is sent as Data without any JSON wrapping, and the reply's Data
                // is decoded as Base64 UTF-8 text whatever its Code.
                var request = new ServiceRequest {Service = "GetContent", Data = source};

                var result = m_Service.Send(request, token);


                return Encoding.UTF8.GetString(Convert.FromBase64String(result.Data));
            }
            catch (Exception)
            {
            }

            // Data that is null or not Base64 throws while decoding and ends here as null. For
            // example, a non-OK HTTP status leaves Data unset.
            return null;
        }
    }
}
