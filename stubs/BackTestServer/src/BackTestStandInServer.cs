// Stand-in for the back-test servers of the SELDERIA engine (/strategy/addStrategy, and its factor
// categories and demo strategy: SelderiaCategories.cs) and the BRINOLIA engine (/v1/strategy/, and its
// back-tests and K-lines: BrinoliaBacktests.cs), and for the quant server: its login (QuantLogin.cs), trade
// resources (QuantTrades.cs) and trade runs (QuantTradeRuns.cs), strategies (QuantStrategies.cs), session
// resources (QuantSession.cs), trade-template parameters (TradeTemplates.cs), strategy-mall resources
// (StrategyMall.cs) and quote download (QuoteDownload.cs, from the quote data beside it): listens on this
// machine, keeps the strategies (a SELDERIA strategy's English name and memo in its factor info), categories,
// trades and template rows that clients create, and lists, reads, updates and deletes them; it runs no
// strategy code or trade, and other resources answer 404. A request that fails ends only itself.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer : StandInListener
    {
        private const string SelderiaResource = "strategy/addStrategy";
        private const string BrinoliaResource = "v1/strategy";

        private readonly Dictionary<string, List<JObject>> strategies = new Dictionary<string, List<JObject>>
        {
            { SelderiaResource, new List<JObject>() },
            { BrinoliaResource, new List<JObject>() }
        };
        private int lastId;

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        public BackTestStandInServer(int port = 0) : base(port)
        {
        }

        /// <summary>Runs the server until Enter is pressed or the process ends: BackTestServer.exe [port].</summary>
        public static void Main(string[] args)
        {
            RunUntilEnter(new BackTestStandInServer(args.Length > 0 ? int.Parse(args[0]) : 0).Start(), "Back-test stand-in server");
        }

        public BackTestStandInServer Start()
        {
            Listen("Back-test stand-in server");
            return this;
        }

        protected override void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = Path(request);
            if (path.StartsWith(QuoteResource))
            {
                AnswerDownload(context, path.Substring(QuoteResource.Length));
                return;
            }
            if (path == HistoryLogResource)
            {
                AnswerHistoryLog(context);
                return;
            }
            var quantUser = request.Cookies["user_id"]?.Value;
            if (path == UploadResource)
            {
                Reply(context, 200, AnswerUpload(request, quantUser));
                return;
            }
            var form = ReadForm(request);
            var fields = Fields(form);
            var resource = strategies.Keys.FirstOrDefault(k => path == k || path.StartsWith(k + "/"));
            var status = 200;
            JObject reply;
            var user = request.Cookies["quaberix_user_id"] ?? request.Cookies["user_id"];
            if (resource == null)
            {
                lock (strategies)
                {
                    reply = QuantLogin.Answer(path, form, context.Response) ?? AnswerTrade(path, fields) ?? AnswerRun(path, form) ?? AnswerStrategies(path, fields)
                        ?? AnswerSession(path, form, quantUser) ?? AnswerTemplate(path, fields) ?? AnswerMall(path, form) ?? AnswerBacktest(path, fields)
                        ?? AnswerSelderia(path, request.HttpMethod, form, user?.Value);
                }
                if (reply == null)
                {
                    status = 404;
                    reply = Error(404, "no such resource: " + path);
                }
            }
            else
            {
                lock (strategies)
                {
                    reply = Answer(resource, path.Substring(resource.Length).Trim('/'), request.HttpMethod, fields, user?.Value);
                }
            }
            Reply(context, status, reply);
        }

        private JObject Answer(string resource, string id, string method, JObject fields, string user)
        {
            var list = strategies[resource];
            var single = resource == SelderiaResource ? "factor_strategy" : "strategy";
            var many = resource == SelderiaResource ? "factor_strategy_list" : "strategy_list";
            id = id.Length > 0 ? id : (string)fields["strategy_id"];
            var found = list.FirstOrDefault(s => (string)s["strategy_id"] == id);
            var badDate = fields.Properties().FirstOrDefault(p => p.Name.EndsWith("_date") && !DateTime.TryParse((string)p.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _));
            if ((method == "POST" || method == "PUT") && badDate != null)
                return Error(2, badDate.Name + " is not a date: " + badDate.Value);
            // A SELDERIA strategy's English name and memo are kept in its factor info, where the client reads them.
            if (resource == SelderiaResource && fields["strategy_english_name"] != null)
            {
                fields["factor_info"] = new JObject { { "factor_eng_name", fields["strategy_english_name"] }, { "memo", fields["memo"] } };
                fields.Remove("strategy_english_name");
                fields.Remove("memo");
            }
            switch (method)
            {
                case "GET":
                    if (!string.IsNullOrEmpty(id))
                        return found == null ? NotFound(id) : Ok(single, found);
                    var business = (string)fields["biz_type"];
                    var listed = Ok(many, new JArray(list.Where(s => business == null || (string)s["business_type"] == business)));
                    // The BRINOLIA client's new strategy (CreateNewStrategy) asks the same list and reads beside it a
                    // demo to copy, of the business type asked (the service's default when none is), which it saves.
                    if (resource == BrinoliaResource)
                        listed[single] = new JObject { { "strategy_name", "" }, { "content", "def init(context):\n    pass\n" }, { "benchmark", "000300.SH" },
                            { "start_date", "2017-01-01" }, { "end_date", "2017-12-31" }, { "business_type", business ?? "沪深" }, { "is_demo", true } };
                    return listed;
                case "POST":
                    fields["strategy_id"] = (++lastId).ToString(CultureInfo.InvariantCulture);
                    fields["user_id"] = user;
                    fields["create_time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    // The BRINOLIA client sends no business type with a new strategy: it takes the service's
                    // default (biz_type's default in the client's description of the service, Api.cs).
                    if (resource == BrinoliaResource && fields["business_type"] == null)
                        fields["business_type"] = "沪深";
                    list.Add(fields);
                    return Ok(single, fields);
                case "PUT":
                    if (found == null)
                        return NotFound(id);
                    found.Merge(fields);
                    return Ok(single, found);
                case "DELETE":
                    if (found == null)
                        return NotFound(id);
                    list.Remove(found);
                    return Ok(many, new JArray(list));
                default:
                    return Error(405, "method not allowed: " + method);
            }
        }

        /// <summary>
        /// Form fields as the stored strategy's keys: strategyName and strategy_name both become strategy_name; the
        /// BRINOLIA client's params text is kept as user_variables, where it reads a strategy's parameters.
        /// </summary>
        private static JObject Fields(NameValueCollection form)
        {
            var fields = new JObject();
            foreach (var key in form.AllKeys.Where(k => k != null))
            {
                var name = Regex.Replace(key, "([a-z])([A-Z])", "$1_$2").ToLowerInvariant();
                name = name == "strategy_content" ? "content" : name == "shell_category_id" ? "category_id"
                    : name == "params" ? "user_variables" : name;
                fields[name] = form[key];
            }
            return fields;
        }

        private static JObject Ok(string name, JToken value) => new JObject { { "error_no", 0 }, { "error_info", "" }, { name, value } };

        private static JObject NotFound(string id) => Error(1, "no strategy with id " + id);

        private static JObject Error(int number, string info) => new JObject { { "error_no", number }, { "error_info", info } };
    }
}
