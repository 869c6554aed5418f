// Stand-in for the quant server's session resources that 025's quant request client sends: the client
// configuration that the quant start-up reads (QuantizationWeb/QuantizationApi/GetClientConfig: back-tests
// allowed, trades may be rebuilt, no upload form), the credit login of the trade tool's restart and add
// dialog (apm/api/extended/user/login: it takes any account with a password, whose encryption it does not
// undo, and refuses one without), and the settings page's research environment under the tokens of the
// client's hidden lookup: a user's environment runs until its close, and runs again at its open; the close
// of one that is closed is refused.
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        /// <summary>The users whose research environment is closed.</summary>
        private readonly HashSet<string> closedEnvironments = new HashSet<string>();

        /// <summary>The reply to a session resource of the user, or null when the path is none of them.</summary>
        private JObject AnswerSession(string path, NameValueCollection form, string user)
        {
            if (path == "QuantizationWeb/QuantizationApi/GetClientConfig")
                return Ok("data", new JObject { { "DisableBackTest", false }, { "UploadFileForm", "" }, { "EnableTradeRebuild", true } });
            if (path == "apm/api/extended/user/login")
                return string.IsNullOrEmpty(form["username"]) || string.IsNullOrEmpty(form["password"]) ? Error(1, "account and password are required") : Error(0, "");
            if (path == Token(65924))
                return closedEnvironments.Add(user ?? "") ? Error(0, "") : Error(1, "the research environment of " + user + " is not running");
            if (path == Token(66064))
            {
                closedEnvironments.Remove(user ?? "");
                return Error(0, "");
            }
            return null;
        }
    }
}
