// Stand-in for the information server: listens on this machine, hands out a hash key and a token to the
// clients it knows (the token code is checked as HMAC-SHA256 of "id:secret" under the hash value), keeps
// the news, reports, announcements and flash items (each with its link) that are published to it, and
// answers each query from them: by product code, newest first, page by page. It keeps too the fund flows published to it, a code's
// day at a time (each day's super, large, medium and little order groups, their money in and out), and
// answers the fund-flow chart's tick snapshot (/uniquex/v1/fundFlow/tickSnapshot) with the code's newest
// days, as many as dataCount asks, in date order. Also a program:
// InformationServer.exe [configuration file] listens where the adapter configuration's domain points and
// knows its client_id and client_secret.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace InformationServer
{
    public sealed class InformationStandInServer : IDisposable
    {
        private const string DateFormat = "yyyyMMddHHmmssfff";

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> clients = new Dictionary<string, string>();
        private readonly Dictionary<string, string> hashKeys = new Dictionary<string, string>();
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly List<Item> items = new List<Item>();
        private readonly Dictionary<string, SortedDictionary<int, Dictionary<string, object>>> fundFlows = new Dictionary<string, SortedDictionary<int, Dictionary<string, object>>>();
        private int lastId;

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        public InformationStandInServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(Domain + "/");
        }

        public int Port { get; }

        /// <summary>The value for the adapter's "domain" setting.</summary>
        public string Domain => "http://127.0.0.1:" + Port;

        /// <summary>
        /// The server that an adapter configuration file (InfoAdapterConfig.xml) names: on its domain's
        /// port, knowing its client.
        /// </summary>
        public static InformationStandInServer FromConfiguration(string file)
        {
            var properties = XDocument.Load(file).Descendants("Property").ToDictionary(p => (string)p.Attribute("Key"), p => (string)p.Attribute("Value"));
            return new InformationStandInServer(new Uri(properties["domain"]).Port).AddClient(properties["client_id"], properties["client_secret"]);
        }

        /// <summary>Runs the server until Enter is pressed or the process ends.</summary>
        public static void Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : System.IO.Path.Combine("Configuration", "InfoAdapterConfig.xml");
            using (var server = FromConfiguration(file).Start())
            {
                Console.WriteLine("Information stand-in server on " + server.Domain);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }

        public InformationStandInServer Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "Information stand-in server" }.Start();
            return this;
        }

        /// <summary>A client that may take tokens.</summary>
        public InformationStandInServer AddClient(string clientId, string clientSecret)
        {
            lock (items) clients[clientId] = clientSecret;
            return this;
        }

        /// <summary>Forgets every token handed out, so the next data request is refused with 401.</summary>
        public void ExpireTokens()
        {
            lock (items) tokens.Clear();
        }

        public void PublishNews(string gilCode, string title, string media, DateTime published)
        {
            Add("news", gilCode, published, id => new Dictionary<string, object>
            {
                { "news_id", id }, { "info_title", title }, { "media", media }, { "info_publ_date", published.ToString(DateFormat) }
            });
        }

        public void PublishReport(string gilCode, string title, string organisation, DateTime published)
        {
            Add("report", gilCode, published, id => new Dictionary<string, object>
            {
                { "text_id", id }, { "title", title }, { "org_name", organisation }, { "info_publ_date", published.ToString(DateFormat) }
            });
        }

        public void PublishAnnouncement(string gilCode, string name, string title, string fileType, string source, DateTime published)
        {
            Add("NEWSINFOMULTIPLE", gilCode, published, id => new Dictionary<string, object>
            {
                { "secu_code", gilCode.Split('.')[0] }, { "secu_abbr", name }, { "url_id", id }, { "info_title", title },
                { "file_type", fileType }, { "sourceName", source }, { "info_publ_date", published.ToString(DateFormat) }
            });
        }

        /// <summary>A flash item of the given feed type, for the latest-reports query, with the link that a click on it opens.</summary>
        public void PublishFlash(string type, string title, string source, DateTime published, string url)
        {
            Add("latestReports", type, published, id => new Dictionary<string, object>
            {
                { "id", id }, { "title", title }, { "source_name", source }, { "publish_date", published.ToString("yyyy-MM-dd HH:mm:ss") }, { "url", url }
            });
        }

        /// <summary>
        /// A day's fund flow of one order group (super, large, medium or little) of a code as the chart asks for
        /// it ("600570.XSHG"): the amounts and turnovers in and out; it replaces what that day's group held.
        /// </summary>
        public void PublishFundFlow(string gilCode, int date, string group, long amountIn, long turnoverIn, long amountOut, long turnoverOut)
        {
            lock (items)
            {
                if (!fundFlows.TryGetValue(gilCode, out var days)) fundFlows[gilCode] = days = new SortedDictionary<int, Dictionary<string, object>>();
                if (!days.TryGetValue(date, out var day)) days[date] = day = new Dictionary<string, object> { { "date", date } };
                day[group + "_grp"] = new Dictionary<string, long> { { "amount_in", amountIn }, { "turnover_in", turnoverIn }, { "amount_out", amountOut }, { "turnover_out", turnoverOut } };
            }
        }

        private void Add(string kind, string key, DateTime published, Func<string, Dictionary<string, object>> make)
        {
            lock (items) items.Add(new Item { Kind = kind, Key = key, Published = published, Fields = make((++lastId).ToString()) });
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            object reply;
            lock (items)
            {
                reply = Answer(request.Url.AbsolutePath.TrimEnd('/'), request.QueryString, request.Headers["Authorization"], out status);
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private object Answer(string path, NameValueCollection query, string authorization, out int status)
        {
            status = 200;
            if (path == "/userx-api/v1/info/hash_mac")
            {
                string hashKey = Guid.NewGuid().ToString("N");
                hashKeys[hashKey] = Guid.NewGuid().ToString("N");
                return new { hash_key = hashKey, hash_value = hashKeys[hashKey] };
            }
            if (path == "/user-api/v1/oauth/token")
            {
                return Token(query, out status);
            }
            if (authorization == null || !authorization.StartsWith("Bearer ") || !tokens.Contains(authorization.Substring(7)))
            {
                status = 401;
                return new { error = "invalid_token" };
            }
            if (path == "/uniquex/v1/fundFlow/tickSnapshot")
            {
                string gilCode = query["gilCode"];
                if (string.IsNullOrEmpty(gilCode) || !int.TryParse(query["dataCount"], out int dataCount) || dataCount <= 0)
                {
                    status = 400;
                    return new { error = "gilCode and dataCount are required" };
                }
                var days = fundFlows.TryGetValue(gilCode, out var kept) ? kept.Values.ToList() : new List<Dictionary<string, object>>();
                return new { data = new { gilCode, grpList = days.Skip(Math.Max(0, days.Count - dataCount)) } };
            }
            const string prefix = "/uniquexservice/v1/newsComposite/";
            string kind = path.StartsWith(prefix) ? path.Substring(prefix.Length) : null;
            if (kind != "news" && kind != "report" && kind != "NEWSINFOMULTIPLE" && kind != "latestReports")
            {
                status = 404;
                return new { error = "unknown path: " + path };
            }
            string key = kind == "latestReports" ? query["type"] : query["gilCode"];
            int pageNo = 1, pageCount;
            if (string.IsNullOrEmpty(key) || !int.TryParse(query[kind == "latestReports" ? "count" : "pageCount"], out pageCount) || pageCount <= 0
                || (kind != "latestReports" && (!int.TryParse(query["pageNo"], out pageNo) || pageNo <= 0)))
            {
                status = 400;
                return new { error = "gilCode (or type), pageNo and pageCount (or count) are required" };
            }
            var found = items.Where(i => i.Kind == kind && i.Key == key).OrderByDescending(i => i.Published).ToList();
            return new { total = found.Count, items = found.Skip((pageNo - 1) * pageCount).Take(pageCount).Select(i => i.Fields) };
        }

        private object Token(NameValueCollection query, out int status)
        {
            string clientId = query["client_id"] ?? string.Empty, hashKey = query["hash_key"] ?? string.Empty, secret, hashValue;
            status = 401;
            if (!clients.TryGetValue(clientId, out secret) || !hashKeys.TryGetValue(hashKey, out hashValue))
            {
                return new { error = "unknown client or hash key" };
            }
            hashKeys.Remove(hashKey);
            byte[] mac;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(hashValue)))
            {
                mac = hmac.ComputeHash(Encoding.UTF8.GetBytes(clientId + ":" + secret));
            }
            string expected = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Concat(mac.Select(b => b.ToString("x2")))));
            if (query["code"] != expected)
            {
                return new { error = "invalid_client" };
            }
            status = 200;
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return new { access_token = token, token_type = "bearer", expires_in = 3600 };
        }

        public void Dispose()
        {
            listener.Close();
        }

        private class Item
        {
            public string Kind;
            public string Key;
            public DateTime Published;
            public Dictionary<string, object> Fields;
        }
    }
}
