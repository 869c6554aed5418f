// Stand-in for the smart-invest server that 036's screen calls (AIRobotLocalApi, on the paths that
// AIRobotStatic gives a client that is not the query server) and that 028's login logs in to: listens on
// this machine (also a program: SmartInvestServer.exe [port]), answers the login as the quant stand-in
// does (BackTestServer.QuantLogin), takes the AI date, and keeps each user's (u_id's) stock-picking schemes
// (factors): a save without a known factor id adds one under a new id, with one it changes that factor;
// it lists, reads and deletes them, each read built from the fields that the save sent. It keeps the stock
// models (model_id numbered at their add or import; changed, listed by the collect and the export, read and
// deleted; a back test's model is its factor's first), the back tests that a check numbers (dates yyyy-MM-dd, as
// 036 sends them and its list reads them back, in order and a positive balance, else refused), starts and ends (each a line of its log), lists (one started has
// run through, progress 1), renames and deletes, with the factor, dates and entrust settings they were given,
// the strategy trades it starts and stops (one running a user; the info gives the newest; their factors, the
// strategy named by the id it was started with, settings and log) and the stock-picking results that are added
// (each a stock added by hand: model "Default", its time yyyyMMddHHmmss). It holds no market data, so a back
// test or trade has no result rows, orders, fills, positions or fund, a withdraw finds no order, the new-stock
// and IPO lists are empty and an IPO order finds no new stock; no call adds a custom sell-cycle strategy, so
// their list is empty. Replies are the envelope that the client reads (errno, negative for a refusal; errmsg;
// data); other requests answer 404.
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
        private readonly List<JObject> filtered = new List<JObject>();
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
            var noBacktest = backtest == null ? Envelope(-1, "no back test " + form["backtestId"], null) : null;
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
                case "pbBroker/ai/model/info/import.do":
                    if (string.IsNullOrEmpty(form["file_head"])) return Envelope(-2, "file_head is required", null);
                    var imported = new JObject(form.AllKeys.Where(k => k != "u_id" && k != "file_head").Select(k => new JProperty(k, form[k])));
                    imported["user_id"] = user;
                    imported["model_id"] = (++lastId).ToString(CultureInfo.InvariantCulture);
                    models.Add(imported);
                    return Envelope(0, "", null);
                case "pbBroker/ai/model/info/export.do":
                    return Envelope(0, "", new JObject { { "model_info_list", new JArray(models.Where(m => (string)m["user_id"] == user)) } });
                case "pbBroker/ai/model/backtest/query.do":
                    var scheme = factors.FirstOrDefault(f => (string)f["user_id"] == user && (string)f["factor_id"] == form["factor_id"]);
                    if (scheme == null) return Envelope(-1, "no factor " + form["factor_id"], null);
                    var first = models.FirstOrDefault(m => (string)m["user_id"] == user && scheme["model_id_list"].Any(i => (string)i == (string)m["model_id"]));
                    return first == null ? Envelope(-1, "no model for factor " + form["factor_id"], null) : Envelope(0, "", first);
                case "pbBroker/ai/model/info/query.do":
                    return model == null ? Envelope(-1, "no model " + form["model_id"], null) : Envelope(0, "", model);
                case "pbBroker/ai/model/info/delete.do":
                    if (model == null) return Envelope(-1, "no model " + form["model_id"], null);
                    models.Remove(model);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "model_id", model["model_id"] } });
                case "tool/ai/factor/backtest/check.action":
                    DateTime start, end;
                    decimal balance;
                    if (!DateTime.TryParseExact(form["start_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                        || !DateTime.TryParseExact(form["end_date"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out end) || end < start)
                        return Envelope(-2, "bad back-test dates: " + form["start_date"] + "-" + form["end_date"], null);
                    if (!decimal.TryParse(form["start_balance"], NumberStyles.Number, CultureInfo.InvariantCulture, out balance) || balance <= 0)
                        return Envelope(-2, "bad start balance: " + form["start_balance"], null);
                    var test = new JObject { { "user_id", user }, { "backtest_id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "date", new JArray(form["start_date"], form["end_date"]) }, { "state", "checked" },
                        { "factor_id", form["factor_id"] }, { "testType", form["testType"] }, { "frequency", form["frequency"] }, { "start_balance", form["start_balance"] },
                        { "time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }, { "log", new JArray() } };
                    test["name"] = test["backtest_id"];
                    backtests.Add(test);
                    return Envelope(0, "", test);
                case "tool/ai/factor/backtest/start.action":
                case "tool/ai/factor/backtest/end.action":
                    if (noBacktest != null) return noBacktest;
                    backtest["state"] = path.EndsWith("start.action") ? "running" : "ended";
                    if (path.EndsWith("start.action"))
                    {
                        backtest["factor_id"] = form["factor_id"] ?? (string)backtest["factor_id"];
                        var entrust = Fields(form, "entrust");
                        var byFactor = factors.FirstOrDefault(f => (string)f["user_id"] == user && (string)f["factor_id"] == (string)backtest["factor_id"]);
                        backtest["entrust"] = entrust.HasValues || byFactor == null ? entrust : byFactor["entrust"];
                    }
                    ((JArray)backtest["log"]).Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + backtest["state"]);
                    return Envelope(0, "", new JObject(backtest.Properties().Where(p => p.Name != "log" && p.Name != "entrust")));
                case "pbBroker/ai/factor/backtest/query.do":
                    if (noBacktest != null) return noBacktest;
                    return Envelope(0, "", new JObject { { "factor_info_list", new JArray() }, { "offset", form["position"] } });
                case "pbBroker/ai/strategy/backtest/log/qry.action":
                case "pbBroker/ai/strategy/hisbacktest/log/qry.action":
                    if (noBacktest != null) return noBacktest;
                    return form["pageIndex"] == "1" ? Envelope(0, "", new JObject { { "log_content", null }, { "offset", form["position"] } }) : Log((JArray)backtest["log"], form["position"]);
                case "pbBroker/ai/factor/backtest/restore/query.do":
                    int page;
                    if (!int.TryParse(form["position"], out page) || page < 1) return Envelope(-2, "bad page: " + form["position"], null);
                    var mine = backtests.Where(b => (string)b["user_id"] == user).ToList();
                    var rows = mine.Skip((page - 1) * 50).Take(50).Select(b => new JObject { { "backtest_id", b["backtest_id"] }, { "name", b["name"] }, { "frequency", b["frequency"] },
                        { "baseCapital", b["start_balance"] }, { "startTime", b["date"][0] }, { "endTime", b["date"][1] }, { "time", b["time"] },
                        { "speed_of_progress", (string)b["state"] == "checked" ? 0 : 1 } });
                    return Envelope(0, "", new JObject { { "backtest_list", new JArray(rows) }, { "total_bars", mine.Count }, { "total_page", (mine.Count + 49) / 50 } });
                case "pbBroker/ai/factor/backtest/result/query.do":
                    if (noBacktest != null) return noBacktest;
                    return Envelope(0, "", new JObject { { "factor_id_list", backtest["factor_id"] }, { "backtest_type", backtest["testType"] }, { "date", backtest["date"] } });
                case "tool/ai/backtest/mod.action":
                    if (noBacktest != null) return noBacktest;
                    if (string.IsNullOrEmpty(form["name"])) return Envelope(-2, "name is required", null);
                    backtest["name"] = form["name"];
                    return Envelope(0, "", null);
                case "tool/ai/backtest/del.action":
                    if (noBacktest != null) return noBacktest;
                    backtests.Remove(backtest);
                    return Envelope(0, "", null);
                case "pbBroker/ai/strategy/trade/backtest/query.do":
                    if (noBacktest != null) return noBacktest;
                    return backtest["entrust"] == null ? Envelope(-1, "back test " + form["backtestId"] + " not started", null) : Envelope(0, "", backtest["entrust"]);
                case "tool/ai/strategy/trade/start.action":
                    if (trades.Any(t => (string)t["user_id"] == user && (string)t["trade_status"] == "Runing")) return Envelope(-3, "a trade is running", null);
                    var trade = new JObject { { "user_id", user }, { "trade_id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "trade_name", form["factor_id"] },
                        { "strategy_id", form["strategy_id"] }, { "trade_status", "Runing" }, { "start_date", DateTime.Now.ToString("s", CultureInfo.InvariantCulture) }, { "frequency", form["frequency"] },
                        { "factor_type", form["strategy_flag"] == "1" ? "2" : "1" }, { "risk", Fields(form, "risk") }, { "entrust", Fields(form, "entrust") }, { "log", new JArray() } };
                    ((JArray)trade["log"]).Add(trade["start_date"] + " Runing");
                    trades.Add(trade);
                    return Envelope(0, "", new JObject { { "user_id", user }, { "trade_id", trade["trade_id"] } });
                case "tool/ai/strategy/trade/stop.action":
                    var running = trades.FirstOrDefault(t => (string)t["user_id"] == user && (string)t["trade_id"] == form["trade_id"] && (string)t["trade_status"] == "Runing");
                    if (running == null) return Envelope(-1, "no running trade " + form["trade_id"], null);
                    running["trade_status"] = "Stop";
                    ((JArray)running["log"]).Add(DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " Stop");
                    return Envelope(0, "", null);
                case "pbBroker/ai/strategy/trade/info/query.do":
                    var last = trades.LastOrDefault(t => (string)t["user_id"] == user);
                    return last == null ? Envelope(-1, "no trade", null) : Envelope(0, "", new JObject(last.Properties().Where(p => !(p.Value is JContainer))));
                case "tool/ai/account/auto/ipo.action":
                case "tool/ai/account/ptrade/ipo.action":
                    return Envelope(0, "", new JObject { { "ipo_stock_list", new JArray() } });
                default:
                    return AnswerTrade(path, form, user);
            }
        }

        /// <summary>The reply to one of 036's trade-record, stock-picking-result, sell-cycle and IPO requests, or null when the path is none of them.</summary>
        private JObject AnswerTrade(string path, NameValueCollection form, string user)
        {
            var trade = trades.FirstOrDefault(t => (string)t["user_id"] == user && (string)t["trade_id"] == form["trade_id"]);
            var refused = trade == null ? Envelope(-1, "no trade " + form["trade_id"], null) : null;
            switch (path)
            {
                case "tool/ai/strategy/trade/entrust/qry.action":
                case "tool/ai/strategy/trade/business/qry.action":
                case "tool/ai/strategy/trade/position/qry.action":
                    var list = path.Contains("entrust") ? "orders" : path.Contains("business") ? "transactions" : "positions";
                    return refused ?? Envelope(0, "", new JObject { { list, new JArray() }, { "total_business", 0 }, { "offset", form["position"] }, { "totalpage", 0 } });
                case "tool/ai/strategy/trade/fund/qry.action":
                    return refused ?? Envelope(0, "", new JObject { { "totalValue", null }, { "cash", null } });
                case "pbBroker/ai/strategy/trade/record.do":
                    return refused ?? Log((JArray)trade["log"], form["position"]);
                case "pbBroker/ai/strategy/trade/result/query.do":
                case "pbBroker/ai/strategy/trade/stat/query.do":
                    if (trade == null && !backtests.Any(b => (string)b["user_id"] == user && (string)b["backtest_id"] == form["backtestId"]))
                        return Envelope(-1, "no trade or back test " + form["backtestId"], null);
                    return path.Contains("result")
                        ? Envelope(0, "", new JObject { { "result", Series("benchmark", "overallReturn", "year_algorithm_period_return") }, { "count", 0 } })
                        : Envelope(0, "", new JObject { { "stat", Series("sharpe", "max_drawdown") }, { "count", 0 } });
                case "pbBroker/ai/factor/trade/backtest/query.do":
                    if (refused != null) return refused;
                    // The ids as the trade sent them (";4;,5;"), joined by ';' as the reader splits them.
                    var ids = ((string)trade["trade_name"] ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    var names = ids.Select(i => (string)factors.FirstOrDefault(f => (string)f["user_id"] == user && (string)f["factor_id"] == i)?["factor_name"]);
                    return Envelope(0, "", new JObject { { "factor_id_list", string.Join(";", ids) }, { "factor_name_list", string.Join(";", names) }, { "strategy_name", trade["strategy_id"] },
                        { "factor_type", trade["factor_type"] }, { "risk", trade["risk"] }, { "entrust", trade["entrust"] } });
                case "tool/ai/strategy/trade/entrust.action":
                    if (refused != null) return refused;
                    return string.IsNullOrEmpty(form["entrust_no"]) ? Envelope(-2, "entrust_no is required", null) : Envelope(-1, "no order " + form["entrust_no"], null);
                case "tool/ai/account/auto/clear.action":
                case "tool/ai/account/ptrade/clear.action":
                    return refused ?? Envelope(0, "", null);
                case "pbBroker/ai/strategy/trade/filter/add.do":
                    if (string.IsNullOrEmpty(form["stock_code"])) return Envelope(-2, "stock_code is required", null);
                    filtered.Add(new JObject { { "user_id", user }, { "create_time", DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) },
                        { "stock_code", form["stock_code"] }, { "stock_name", form["stock_name"] }, { "model_id", "Default" } });
                    return Envelope(0, "", null);
                case "pbBroker/ai/strategy/trade/filter/query.do":
                    return Envelope(0, "", new JObject { { "filter_result", new JArray(filtered.Where(f => (string)f["user_id"] == user)) } });
                case "pbBroker/ai/strategy/trade/filter/delete.do":
                    var result = filtered.FirstOrDefault(f => (string)f["user_id"] == user && (string)f["stock_code"] == form["stock_code"] && (string)f["create_time"] == form["create_time"]);
                    if (result == null) return Envelope(-1, "no result " + form["stock_code"] + " of " + form["create_time"], null);
                    filtered.Remove(result);
                    return Envelope(0, "", null);
                case "pbBroker/ai/factor/sellcycle/query.do":
                    return Envelope(0, "", new JArray());
                case "pbBroker/ai/factor/sellcycle/delete.do":
                    var reply = Envelope(-1, "no custom strategy " + form["strategy_id"], null);
                    reply["result"] = 0;
                    return reply;
                case "tool/ai/account/auto/ipo/res.action":
                case "tool/ai/account/ptrade/ipo/res.action":
                    return Envelope(0, "", new JObject { { "ipo_result_list", new JArray() } });
                case "tool/ai/account/auto/ipo/qry.action":
                case "tool/ai/account/ptrade/ipo/qry.action":
                    var missing = new[] { "exchange_type", "stock_code", "order_amount", "order_price" }.FirstOrDefault(k => string.IsNullOrEmpty(form[k]));
                    return missing != null ? Envelope(-2, missing + " is required", null) : Envelope(-1, "no new stock " + form["stock_code"], null);
                default:
                    return null;
            }
        }

        /// <summary>A log's lines from the asked position on, and the position after them.</summary>
        private static JObject Log(JArray log, string position)
        {
            int from;
            if (!int.TryParse(position, out from) || from < 0) return Envelope(-2, "bad position: " + position, null);
            var lines = log.Skip(from).Select(l => (string)l).ToList();
            return Envelope(0, "", new JObject { { "log_content", lines.Count == 0 ? null : string.Join("\n", lines) }, { "offset", (from + lines.Count).ToString(CultureInfo.InvariantCulture) } });
        }

        /// <summary>Series (time, value) that hold no points, as a result or stat gives them without market data.</summary>
        private static JObject Series(params string[] names) =>
            new JObject(names.Select(n => new JProperty(n, new JObject { { "time", new JArray() }, { "value", new JArray() } })));

        /// <summary>One section's fields as a request sent them, under their names in the scheme; of a field sent twice (empty, then set) the last.</summary>
        private static JObject Fields(NameValueCollection form, string section)
        {
            var fields = new JObject();
            foreach (var pair in Sections[section].Select(f => f.Split('=')))
            {
                var value = (form[pair[0]] ?? "").TrimStart(',');
                if (value != "") fields[pair.Last()] = value;
            }
            return fields;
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
            foreach (var section in Sections.Keys)
            {
                factor[section] = Fields(form, section);
            }
            return factor;
        }

        private static JObject Envelope(int number, string message, JToken data) =>
            new JObject { { "errno", number }, { "errmsg", message }, { "data", data ?? new JObject() } };
    }
}
