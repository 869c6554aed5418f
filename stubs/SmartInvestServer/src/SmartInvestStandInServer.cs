// Stand-in for the smart-invest server that 036's screen calls (AIRobotLocalApi, on the paths that
// AIRobotStatic gives a client that is not the query server) and that 028's login logs in to: listens on
// this machine (also a program: SmartInvestServer.exe [port]), answers the login as the quant stand-in
// does (BackTestServer.QuantLogin), takes the AI date, and keeps each user's (u_id's) stock-picking schemes
// (factors): a save without a known factor id adds one under a new id, with one it changes that factor;
// it lists, reads and deletes them, each read built from the fields that the save sent. It keeps the stock
// models (model_id numbered at their add; changed, listed by the collect, read and deleted), the back tests
// that a check numbers (dates yyyyMMdd in order and a positive balance, else refused), starts and ends, and
// the strategy trades it starts and stops (one running a user; the info gives the newest); the new-stock list
// is empty, as it holds no market data. Replies are the
// envelope that the client reads (errno, negative for a refusal; errmsg; data); other requests answer 404.
using BackTestServer;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;

namespace SmartInvestServer
{
    public sealed class SmartInvestStandInServer : StandInListener
    {
        /// <summary>The scheme's sections and, for each field as the save sends it, its name in the scheme that a read gives.</summary>
        private static readonly Dictionary<string, string[]> Sections = new Dictionary<string, string[]>
        {
            { "strategy", new[] { "pe_times_high", "pe_times_low", "pb_times_high", "pb_times_low", "dividend_ratio", "transfer_ratio", "growing_forecast",
                "total_value_low", "total_value_high", "float_value", "naps", "roe", "circulation", "circulation_low" } },
            { "risk", new[] { "indus_ma5_up", "indus_ma10_up", "indus_ma20_up", "indus_ma30_up", "indus_ma60_up", "indus_ma120_up" } },
            { "entrust", new[] { "buyprice_ref=buy_price_refer", "buy_ref_r=buy_refer_ratio", "fund_ratio=capital_use_ratio", "entr_op_bsfunc_fprice_ref=stop_profit_refer",
                "fprt_ref_r=profit_refer_ratio", "entr_op_bsfunc_sprice_ref=stop_loss_refer", "fprj_ref_r=loss_refer_ratio", "fund_share=capital_of_per_share",
                "entr_max_lmt=max_position", "entr_h_day=hold_days", "fund_tran=capital_of_transaction" } }
        };

        private readonly List<JObject> factors = new List<JObject>();
        private readonly List<JObject> models = new List<JObject>();
        private readonly List<JObject> backtests = new List<JObject>();
        private readonly List<JObject> trades = new List<JObject>();
        private int lastId;

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        public SmartInvestStandInServer(int port = 0) : base(port)
        {
        }

        /// <summary>Runs the server until Enter is pressed or the process ends: SmartInvestServer.exe [port].</summary>
        public static void Main(string[] args)
        {
            RunUntilEnter(new SmartInvestStandInServer(args.Length > 0 ? int.Parse(args[0]) : 0).Start(), "Smart-invest stand-in server");
        }

        public SmartInvestStandInServer Start()
        {
            Listen("Smart-invest stand-in server");
            return this;
        }

        protected override void Serve(HttpListenerContext context)
        {
            var form = ReadForm(context.Request);
            var path = Path(context.Request);
            JObject reply;
            lock (factors)
            {
                reply = QuantLogin.Answer(path, form, context.Response) ?? Answer(path, form);
            }
            Reply(context, reply == null ? 404 : 200, reply ?? Envelope(-404, "no such resource: " + path, null));
        }

        /// <summary>The reply to one of 036's requests, or null when the path is none of them.</summary>
        private JObject Answer(string path, NameValueCollection form)
        {
            var user = form["u_id"];
            var found = factors.FirstOrDefault(f => (string)f["user_id"] == user && (string)f["factor_id"] == form["factor_id"]);
            switch (path)
            {
                case "pbBroker/ai/past/date/query.do":
                    return Envelope(0, "", null);
                case "pbBroker/ai/factor/list/query.do":
                    var list = factors.Where(f => (string)f["user_id"] == user)
                        .Select(f => new JObject(f.Properties().Where(p => !Sections.ContainsKey(p.Name) && p.Name != "model_id_list")));
                    return Envelope(0, "", new JObject { { "factor_list", new JArray(list) } });
                case "pbBroker/ai/factor/info/query.do":
                    return found == null ? Envelope(-1, "no factor " + form["factor_id"], null) : Envelope(0, "", found);
                case "pbBroker/ai/factor/info/delete.do":
                    if (found == null) return Envelope(-1, "no factor " + form["factor_id"], null);
                    factors.Remove(found);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "factor_id", found["factor_id"] } });
                case "pbBroker/ai/factor/info/save.do":
                    if (string.IsNullOrEmpty(form["factor_name"]))
                        return Envelope(-2, "factor_name is required", null);
                    var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    var factor = Factor(form, found == null ? (++lastId).ToString(CultureInfo.InvariantCulture) : (string)found["factor_id"], (string)found?["create_time"] ?? now, now);
                    if (found != null) factors.Remove(found);
                    factors.Add(factor);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "factor_id", factor["factor_id"] } });
                default:
                    return AnswerRobot(path, form, user);
            }
        }

        /// <summary>The reply to one of 036's model, back-test, trade and new-stock requests, or null when the path is none of them.</summary>
        private JObject AnswerRobot(string path, NameValueCollection form, string user)
        {
            var model = models.FirstOrDefault(m => (string)m["user_id"] == user && (string)m["model_id"] == form["model_id"]);
            var backtest = backtests.FirstOrDefault(b => (string)b["user_id"] == user && (string)b["backtest_id"] == form["backtestId"]);
            switch (path)
            {
                case "pbBroker/ai/model/info/collect.do":
                    return Envelope(0, "", new JObject { { "user_id", user }, { "model_id_list", new JArray(models.Where(m => (string)m["user_id"] == user).Select(m => m["model_id"])) } });
                case "pbBroker/ai/model/info/add.do":
                case "pbBroker/ai/model/info/modify.do":
                    if (path.EndsWith("modify.do") && model == null) return Envelope(-1, "no model " + form["model_id"], null);
                    if (model != null) models.Remove(model);
                    var kept = new JObject(form.AllKeys.Where(k => k != "u_id").Select(k => new JProperty(k, form[k])));
                    kept["user_id"] = user;
                    if (model == null) kept["model_id"] = (++lastId).ToString(CultureInfo.InvariantCulture);
                    models.Add(kept);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "model_id", kept["model_id"] } });
                case "pbBroker/ai/model/info/query.do":
                    return model == null ? Envelope(-1, "no model " + form["model_id"], null) : Envelope(0, "", model);
                case "pbBroker/ai/model/info/delete.do":
                    if (model == null) return Envelope(-1, "no model " + form["model_id"], null);
                    models.Remove(model);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "model_id", model["model_id"] } });
                case "tool/ai/factor/backtest/check.action":
                    DateTime start, end;
                    decimal balance;
                    if (!DateTime.TryParseExact(form["start_date"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                        || !DateTime.TryParseExact(form["end_date"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end) || end < start)
                        return Envelope(-2, "bad back-test dates: " + form["start_date"] + "-" + form["end_date"], null);
                    if (!decimal.TryParse(form["start_balance"], NumberStyles.Number, CultureInfo.InvariantCulture, out balance) || balance <= 0)
                        return Envelope(-2, "bad start balance: " + form["start_balance"], null);
                    var test = new JObject { { "user_id", user }, { "backtest_id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "date", new JArray(form["start_date"], form["end_date"]) }, { "state", "checked" } };
                    backtests.Add(test);
                    return Envelope(0, "", test);
                case "tool/ai/factor/backtest/start.action":
                case "tool/ai/factor/backtest/end.action":
                    if (backtest == null) return Envelope(-1, "no back test " + form["backtestId"], null);
                    backtest["state"] = path.EndsWith("start.action") ? "running" : "ended";
                    return Envelope(0, "", backtest);
                case "tool/ai/strategy/trade/start.action":
                    if (trades.Any(t => (string)t["user_id"] == user && (string)t["trade_status"] == "Runing")) return Envelope(-3, "a trade is running", null);
                    var trade = new JObject { { "user_id", user }, { "trade_id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "trade_name", form["factor_id"] },
                        { "strategy_id", form["strategy_id"] }, { "trade_status", "Runing" }, { "start_date", DateTime.Now.ToString("s", CultureInfo.InvariantCulture) }, { "frequency", form["frequency"] } };
                    trades.Add(trade);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "trade_id", trade["trade_id"] } });
                case "tool/ai/strategy/trade/stop.action":
                    var running = trades.FirstOrDefault(t => (string)t["user_id"] == user && (string)t["trade_id"] == form["trade_id"] && (string)t["trade_status"] == "Runing");
                    if (running == null) return Envelope(-1, "no running trade " + form["trade_id"], null);
                    running["trade_status"] = "Stop";
                    return Envelope(0, "", null);
                case "pbBroker/ai/strategy/trade/info/query.do":
                    var last = trades.LastOrDefault(t => (string)t["user_id"] == user);
                    return last == null ? Envelope(-1, "no trade", null) : Envelope(0, "", last);
                case "tool/ai/account/auto/ipo.action":
                case "tool/ai/account/ptrade/ipo.action":
                    return Envelope(0, "", new JObject { { "ipo_stock_list", new JArray() } });
                default:
                    return null;
            }
        }

        /// <summary>A scheme as a read gives it, from the fields of its save.</summary>
        private static JObject Factor(NameValueCollection form, string id, string created, string updated)
        {
            var factor = new JObject
            {
                { "user_id", form["u_id"] }, { "factor_id", id }, { "factor_name", form["factor_name"] },
                { "create_time", created }, { "update_time", updated },
                { "model_id_list", new JArray((form["model_id_list"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) }
            };
            foreach (var section in Sections)
            {
                var fields = new JObject();
                foreach (var pair in section.Value.Select(f => f.Split('=')))
                {
                    if (form[pair[0]] != null) fields[pair.Last()] = form[pair[0]];
                }
                factor[section.Key] = fields;
            }
            return factor;
        }

        private static JObject Envelope(int number, string message, JObject data) =>
            new JObject { { "errno", number }, { "errmsg", message }, { "data", data ?? new JObject() } };
    }
}
