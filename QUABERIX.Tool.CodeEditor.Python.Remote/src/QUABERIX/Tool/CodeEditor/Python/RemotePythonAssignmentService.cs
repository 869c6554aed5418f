/*
 * Asks the remote Python service where the symbol at a given source position is assigned.
 * Initialize builds the HTTP client once from the plugin's "Domain" setting and must run before
 * GetAssignmentPosition. That method posts the source, line and column as JSON, and a reply with
 * code 0 becomes an AssignmentPosition; any other outcome gives null.
 */
using System.Threading;
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor.QFormula;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RemoteServiceClient;
using ServiceRequests;

namespace QUABERIX.Tool.CodeEditor.Python
{
    public class RemotePythonAssignmentService : IAssignmentService
    {
        private ServiceHttpClient m_Service;

        public override AssignmentPosition GetAssignmentPosition(string source, int line, int column)
        {
            try
            {
                var ext = new CompletionRequest(source, line, column);

                var jObject = new JObject();
                jObject.Add("source", source);
                jObject.Add("line", line);
                // The column goes out one lower and the reply's column is raised by one below, so
                // column 5 is sent as 4 and a returned 4 becomes 5 again.
                jObject.Add("column", column - 1);
                var data = JsonConvert.SerializeObject(jObject);

                var request = new ServiceRequest {Service = "GetAssignmentPosition", Data = data};

                var result = m_Service.Send(request, CancellationToken.None);

                if (result.Code != 0)
                {
                    return null;
                }

                var res = JsonConvert.DeserializeObject<AssignmentPosition>(result.Data);

                res.Column += 1;

                return res;
            }
            catch
            {
                // Every failure ends here as null, including a null reply body or a missing client
                // because Initialize has not run.
                return null;
            }
        }

        public override void Initialize(CodeEditor owner)
        {
            IsEnabled = true;

            // The client is created only once; later calls only set IsEnabled again.
            if (m_Service == null)
            {
                m_Service = new ServiceHttpClient("RemotePythonService");
                var tokenString = owner.GetPluginConfig("RemotePythonService_Assignment",
                    "Domain");
                var softName = owner.GetPluginConfig("RemotePythonService_Assignment",
                    "SoftName");
                m_Service.Configure(tokenString, softName);
            }
        }

        public override bool Supportlanguage(string language)
        {
            return language == "python";
        }

        public override void UnInitialize()
        {
            IsEnabled = false;
        }
    }
}
