// Stand-in for the alpha factor-analysis server: listens on this machine, keeps the analysis batches,
// history and favourites that the client sends, and answers each request from them; it holds no
// market data, so result queries on a known batch return empty results.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace AlphaServer
{
    public sealed class AlphaStandInServer : IDisposable
    {
        /// <summary>The paths the settings file names, by setting element.</summary>
        public static readonly IDictionary<string, string> Paths = new Dictionary<string, string>
        {
            { "StartBacktest", "factor/start" },
            { "StopBacktest", "factor/stop" },
            { "StockProgress", "factor/progress/stock" },
            { "IndustryProgress", "factor/progress/industry" },
            { "StockSummary", "factor/summary/stock" },
            { "IndustrySummary", "factor/summary/industry" },
            { "HistroyAnalysisParam", "factor/history" },
            { "AnalysisFavoriteQuery", "factor/favorite" },
            { "AnalysisFavoriteAdd", "factor/favorite/add" },
            { "AnalysisFavoriteDelete", "factor/favorite/delete" },
            { "ICInfosQuery", "factor/ic" },
            { "ICCountQuery", "factor/ic/count" },
            { "CorrelationQuery", "factor/correlation" },
            { "TurnOverQuery", "factor/turnover" },
            { "GrouprateQuery", "factor/grouprate" },
            { "CategoryListQuery", "factor/category" },
        };

        private static readonly string[] ResultPaths = { "StockSummary", "IndustrySummary", "ICInfosQuery", "ICCountQuery", "CorrelationQuery", "TurnOverQuery", "GrouprateQuery" };

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Dictionary<string, string>> batches = new Dictionary<string, Dictionary<string, string>>();
        private int lastBatch;

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        public AlphaStandInServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add(Host);
        }

        public int Port { get; }

        /// <summary>The value for the settings' Host element.</summary>
        public string Host => "http://127.0.0.1:" + Port + "/";

        public AlphaStandInServer Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "Alpha stand-in server" }.Start();
            return this;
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
            NameValueCollection form = request.QueryString;
            if (request.HttpMethod != "GET")
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
            }
            string path = request.Url.AbsolutePath.Trim('/');
            string setting = Paths.FirstOrDefault(p => p.Value == path).Key;
            object reply;
            lock (batches)
            {
                reply = setting == null ? Error("unknown path: " + path) : Answer(setting, request.HttpMethod, form);
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private object Answer(string setting, string method, NameValueCollection form)
        {
            string batchId = form["batch_id"];
            Dictionary<string, string> batch = batchId != null && batches.ContainsKey(batchId) ? batches[batchId] : null;
            switch (setting)
            {
                case "StartBacktest":
                    batchId = "B" + (++lastBatch);
                    batches[batchId] = Record(form, batchId);
                    return Ok(new { user_id = form["user_id"], batch_id = batchId, backtest_info = new Dictionary<int, string>() });
                case "StopBacktest":
                case "StockProgress":
                case "IndustryProgress":
                    if (batch == null)
                        return NoBatch(batchId);
                    if (setting == "StopBacktest")
                        batch["stopped"] = "1";
                    return Ok(new { user_id = form["user_id"], batch_id = batchId, progress = batch.ContainsKey("stopped") ? 0f : 1f });
                case "HistroyAnalysisParam":
                    return History(method, form, batch);
                case "AnalysisFavoriteAdd":
                    if (batch == null)
                        return NoBatch(batchId);
                    batch["favorite_status"] = "1";
                    return Ok(batch);
                case "AnalysisFavoriteQuery":
                    if (method == "PUT")
                        return batch == null ? NoBatch(batchId) : Ok(Update(batch, form));
                    return Ok(Of(form["user_id"]).Where(b => b["favorite_status"] == "1").ToList());
                case "AnalysisFavoriteDelete":
                    return Deleted(form, id => batches[id]["favorite_status"] = "0");
                case "CategoryListQuery":
                    return Ok(new List<object>());
                default:
                    return batch == null ? NoBatch(batchId) : Ok(new { });
            }
        }

        private object History(string method, NameValueCollection form, Dictionary<string, string> batch)
        {
            switch (method)
            {
                case "GET":
                    return Ok(Of(form["user_id"]).ToList());
                case "POST":
                    string batchId = form["batch_id"];
                    if (string.IsNullOrEmpty(batchId))
                        return Error("batch_id is required");
                    batches[batchId] = Record(form, batchId);
                    return Ok(batches[batchId]);
                case "PUT":
                    return batch == null ? NoBatch(form["batch_id"]) : Ok(Update(batch, form));
                default:
                    return Deleted(form, id => batches.Remove(id));
            }
        }

        private IEnumerable<Dictionary<string, string>> Of(string user)
        {
            return batches.Values.Where(b => b.ContainsKey("user_id") && b["user_id"] == user);
        }

        /// <summary>Applies remove to each known id of batch_id_list; unknown ids are reported as failed.</summary>
        private object Deleted(NameValueCollection form, Action<string> remove)
        {
            var ids = (form["batch_id_list"] ?? "").Split(',').Where(id => id.Length > 0).ToList();
            var known = ids.Where(id => batches.ContainsKey(id)).ToList();
            known.ForEach(remove);
            return Ok(new { success_del_batch_id = string.Join(",", known), fail_del_batch_id = string.Join(",", ids.Except(known)) });
        }

        private static Dictionary<string, string> Record(NameValueCollection form, string batchId)
        {
            var record = new Dictionary<string, string> { { "favorite_status", "0" } };
            Update(record, form);
            record["batch_id"] = batchId;
            record["create_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return record;
        }

        private static Dictionary<string, string> Update(Dictionary<string, string> record, NameValueCollection form)
        {
            foreach (string key in form.AllKeys.Where(k => k != null))
                record[key] = form[key];
            return record;
        }

        private static object Ok(object data) => new { error_no = "0", error_info = "", data };

        private static object Error(string info) => new { error_no = "-1", error_info = info };

        private static object NoBatch(string batchId) => Error("no such batch: " + batchId);

        public void Dispose()
        {
            listener.Close();
        }
    }
}
