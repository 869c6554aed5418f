// Stand-in for the quant server's trade runs that 025's quant request client sends for the quant trade tool
// and the strategy mall: the start, pause and stop of trades (one id or a comma-separated list, every one
// kept, else refused; a pause needs a running trade, a stop one not stopped), which set the status that the
// trade lists read (0 running, as the screens take it; 4 paused and 3 stopped, the numbers of 028's
// QuantizationTradeInfo.status); a start, pause or stop is answered state "1", the success that the trade
// tool's list reads, but a stop of a trade added with a template type (the strategy mall's) the client's
// success, which the strategy mall's trade screen reads; the trade log (the lines of what was done to the
// trade on the day asked, from the offset asked; a past day's, which the log page asks in its zip mode, as a
// zip archive of one text file, Api/log.ashx); and the charts'
// result and statistics: a point a day since the trade was added, all zero, as the stand-in runs no strategy
// (the result's times counted from 2022-01-01, the statistics' from 1970-01-01 08:00, as each chart reads
// them). Their paths, form fields and the reply's data field are the tokens that the client's hidden lookup
// gives at run time: the stand-in asks it (it decodes none).
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private const int Running = 0, Stopped = 3, Paused = 4;
        private const string HistoryLogResource = "Api/log.ashx";

        private static readonly string[] StatSeries = { "sortino", "sharpe", "beta", "alpha", "max_drawdown", "algorithm_return", "benchmark_return",
            "annual_return", "benchmark_annual_return", "excess_return", "excess_annual_return", "daily_win_ratio", "trade_win_ratio", "profit_loss_ratio",
            "win_time", "lost_time", "information" };

        /// <summary>What was done to each trade, by its id: when, and what.</summary>
        private readonly Dictionary<string, List<KeyValuePair<DateTime, string>>> tradeLogs = new Dictionary<string, List<KeyValuePair<DateTime, string>>>();

        /// <summary>The reply to a trade run resource, or null when the path is none of them.</summary>
        private JObject AnswerRun(string path, NameValueCollection form)
        {
            var change = path == Token(58704) ? "启动交易" : path == Token(58796) ? "暂停交易" : path == Token(58888) ? "停止交易" : null;
            if (change != null)
            {
                var status = change == "启动交易" ? Running : change == "暂停交易" ? Paused : Stopped;
                var ids = form[Token(57808)] ?? "";
                var changed = ids.Split(',').Select(Trade).ToList();
                if (changed.Any(t => t == null || status == Paused && (int)t["status"] != Running || status == Stopped && (int)t["status"] == Stopped))
                    return State("failed", "message", ids);
                foreach (var trade in changed)
                {
                    trade["status"] = status;
                    Log(trade, change);
                }
                return State(status == Stopped && changed.Any(t => (string)t["type"] != null) ? "success" : "1", "message", ids);
            }
            var isLog = path == Token(58976);
            var isResult = path == Token(59154);
            if (!isLog && !isResult && path != Token(59222)) return null;
            var id = form[Token(58550)];
            var found = Trade(id);
            if (found == null) return Error(1, "no trade with id " + id);
            int.TryParse(form[Token(isLog ? 59008 : 59202)], out var offset);
            JObject data;
            if (isLog)
            {
                var text = DayLog(id, form[Token(27544)]);
                data = new JObject { { "logArr", text.Substring(Math.Min(Math.Max(offset, 0), text.Length)) }, { "offset", text.Length } };
            }
            else
            {
                var start = DateTime.ParseExact((string)found["startTime"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture).Date;
                var days = Enumerable.Range(0, (DateTime.Today - start).Days + 1).Select(d => start.AddDays(d)).Skip(Math.Max(offset, 0)).ToList();
                var origin = isResult ? new DateTime(2022, 1, 1) : new DateTime(1970, 1, 1, 8, 0, 0);
                Func<JObject> series = () => new JObject { { "time", new JArray(days.Select(d => (d - origin).TotalMilliseconds)) }, { "value", new JArray(days.Select(d => 0.0)) } };
                data = isResult
                    ? new JObject { { "result", new JObject { { "overallReturn", series() }, { "benchmark", series() }, { "year_algorithm_period_return", series() } } } }
                    : new JObject { { "stat", new JObject(StatSeries.Select(s => new JProperty(s, series()))) } };
                data["count"] = days.Count;
            }
            return Ok(Token(34402), data);
        }

        /// <summary>A past day's log of a trade (QueryHistoryTradeLog: TradeId and Date in the query), as a zip archive
        /// of one text file, which the log page unpacks and reads; an unknown trade is refused.</summary>
        private void AnswerHistoryLog(HttpListenerContext context)
        {
            var id = context.Request.QueryString["TradeId"];
            var date = context.Request.QueryString["Date"];
            string text;
            lock (strategies)
            {
                text = Trade(id) == null ? null : DayLog(id, date);
            }
            if (text == null) Reply(context, 404, Error(1, "no trade with id " + id));
            else ReplyZip(context.Response, id + "_" + date, ".txt", text);
        }

        /// <summary>The lines of a trade's log of a day (yyyyMMdd), each with its time.</summary>
        private string DayLog(string id, string date) => string.Concat(tradeLogs[id].Where(l => l.Key.ToString("yyyyMMdd", CultureInfo.InvariantCulture) == date)
            .Select(l => l.Key.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + l.Value + "\n"));

        /// <summary>Adds a line to a trade's log.</summary>
        private void Log(JObject trade, string text)
        {
            var id = (string)trade["id"];
            if (!tradeLogs.TryGetValue(id, out var log)) tradeLogs[id] = log = new List<KeyValuePair<DateTime, string>>();
            log.Add(new KeyValuePair<DateTime, string>(DateTime.Now, text));
        }

        /// <summary>What the quant request client's hidden lookup (the one of its trade runs) gives for a key.</summary>
        private static string Token(int key) => Hidden("xxDindL9yTj23qUEGo.AoZFqLXV6M1hlBHlcp", "a8rfpDLGCW", key);
    }
}
