// Stand-in for the quant platform's login that 028's QuantizationAutoLogin sends to each quant server it
// is given (the quant server, and the smart-invest server of stubs/SmartInvestServer): the server check
// (/checkserver) hands the user back as the session's user_id cookie; the login (/hub/oauth_callback)
// takes any user and password, whose encryption it does not undo, and opens a session (a new session
// cookie, and the hub login cookie whose quoted value the client keeps as its user token, which the quote
// download then sends: QuoteDownload.cs); the heartbeats (/services/trade/status/qry, /heartbeat) answer
// that the server is up.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;

namespace BackTestServer
{
    public static class QuantLogin
    {
        /// <summary>The user tokens that the logins handed out.</summary>
        private static readonly ConcurrentDictionary<string, bool> tokens = new ConcurrentDictionary<string, bool>();

        /// <summary>Whether a user token is one that a login handed out.</summary>
        public static bool Knows(string token) => !string.IsNullOrEmpty(token) && tokens.ContainsKey(token);

        /// <summary>The reply to a login request (its cookies set on the response), or null when the path is none of them.</summary>
        public static JObject Answer(string path, NameValueCollection form, HttpListenerResponse response)
        {
            switch (path)
            {
                case "checkserver":
                    response.Cookies.Add(new Cookie("user_id", form["userid"] ?? "", "/"));
                    return new JObject { { "error_no", 0 }, { "error_info", "" } };
                case "hub/oauth_callback":
                    response.Cookies.Add(new Cookie("quant_session", Guid.NewGuid().ToString("N"), "/"));
                    var token = Guid.NewGuid().ToString("N");
                    tokens[token] = true;
                    response.Cookies.Add(new Cookie("jupyterhub-hub-login", "\"" + token + "\"", "/"));
                    return new JObject { { "returnCode", 0 }, { "errorNo", "0" }, { "errorInfo", "" } };
                case "heartbeat":
                case "services/trade/status/qry":
                    return new JObject { { "error_no", 0 }, { "error_info", "" } };
                default:
                    return null;
            }
        }
    }
}
