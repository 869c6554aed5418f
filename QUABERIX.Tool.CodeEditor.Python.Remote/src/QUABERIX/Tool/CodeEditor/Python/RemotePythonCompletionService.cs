/*
 * Supplies Python completion entries to the editor by asking the remote service. GetCompletions
 * waits half a second and checks the token before and after the wait. It then posts the serialized
 * CompletionRequest under the "Completion" service and maps each returned result to a
 * CompletionData item. Initialize must run first so the client exists, configured from the
 * plugin's Completion settings. Cancellation, a non-zero code or any exception yields an empty
 * sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ICSharpCode.AvalonEdit.CodeCompletion;
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor.QFormula;
using Newtonsoft.Json;
using RemoteServiceClient;
using ServiceRequests;

namespace QUABERIX.Tool.CodeEditor.Python
{
    public class RemotePythonCompletionService : ICompletionService
    {
        private ServiceHttpClient m_Service;

        public override IEnumerable<ICompletionData> GetCompletions(string source, int line, int column,
            CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                {
                    return Enumerable.Empty<ICompletionData>();
                }

                // If cancellation is requested during this pause, the call stops before any
                // request is sent, so a call cancelled within half a second never reaches the
                // server.
                Thread.Sleep(500);

                if (token.IsCancellationRequested)
                {
                    return Enumerable.Empty<ICompletionData>();
                }

                var ext = new CompletionRequest(source, line, column);

                var data = JsonConvert.SerializeObject(ext);

                var request = new ServiceRequest {Service = "Completion", Data = data};

                var result = m_Service.Send(request, token);

                if (result.Code != 0)
                {
                    return Enumerable.Empty<ICompletionData>();
                }

                var res = JsonConvert.DeserializeObject<CompletionResultRoot>(result.Data);

                // Select is lazy, so CompletionData objects are built only when the caller
                // enumerates. A null results list makes Select throw at once, and the catch below
                // turns that into an empty sequence.
                return res.results.Select(a => new CompletionData(a.text, a.description, a.type));
            }
            catch
            {
                return Enumerable.Empty<ICompletionData>();
            }
        }

        public override void Initialize(CodeEditor owner)
        {
            IsEnabled = true;

            if (m_Service == null)
            {
                m_Service = new ServiceHttpClient("RemotePythonService");
                var tokenString = owner.GetPluginConfig("RemotePythonService_Completion",
                    "Domain");
                var softName = owner.GetPluginConfig("RemotePythonService_Completion",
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
    }
}
