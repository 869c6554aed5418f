// Stand-in for the BRINOLIA back-test service that the engine's start calls (/v1/build_plan/) and then
// polls (/v1/backtest_info/…/load/…, /v1/execute_info/…/log/…, …/record/…, …/profile): a plan is
// accepted under a new execute id when its dates read; its run is one detail row for each weekday of the
// plan's range, with no trades and zero returns (the stand-in runs no strategy code), one log line that
// says so, no records and an empty profile; all of it is there at the first poll, which is the end. Also the
// engine's K-lines (/v1/kline/, GetKLineByRange): a code's day K-lines between two dates from the quote
// data beside the stand-in (QuoteData.cs), the code named with its market as the data file names it or with
// the suffix the engine writes ("600000.SH"); a code the data lacks, another K-line type than days ("D") or
// dates that do not read or run backwards are refused.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private static readonly string[] DetailColumns = { "algorithm_period_return", "benchmark_period_return", "alpha", "beta", "sharpe", "sortino",
            "excess_returns", "max_drawdown", "pnl", "transactions", "positions", "orders" };
        private readonly Dictionary<string, JObject> backtests = new Dictionary<string, JObject>();

        /// <summary>The markets of the code suffixes that the BRINOLIA engine writes ("000300.SH").</summary>
        private static readonly Dictionary<string, string> KLineMarkets = new Dictionary<string, string> { { "SH", "XSHG" }, { "SZ", "XSHE" } };

        /// <summary>The K-line columns that the engine reads, in the order of each row.</summary>
        private static readonly string[] KLineFields = { "strDateTime", "open", "high", "low", "close", "volume", "netChange", "positionVolume" };

        /// <summary>The reply to a BRINOLIA back-test resource, or null when the path is none of them.</summary>
        private JObject AnswerBacktest(string path, JObject fields)
        {
            if (path == "v1/build_plan")
            {
                var refused = DateRange(fields, out var start, out var end);
                if (refused != null) return refused;
                var id = (++lastId).ToString(CultureInfo.InvariantCulture);
                var days = Enumerable.Range(0, (end - start).Days + 1).Select(d => start.AddDays(d)).Where(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday).ToList();
                var log = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} 回测 {1}: {2:yyyy-MM-dd} - {3:yyyy-MM-dd}, {4} 个交易日 (未运行策略代码, 收益为 0)\n",
                    DateTime.Now, fields["strategy_id"], start, end, days.Count);
                backtests[id] = new JObject { { "days", new JArray(days) }, { "log", log } };
                return new JObject { { "error_no", 0 }, { "error_info", "" }, { "execute_id", id }, { "backtest", new JObject { { "execute_id", id } } } };
            }
            if (path == "v1/kline") return AnswerKLines(fields);
            if (!path.StartsWith("v1/backtest_info/") && !path.StartsWith("v1/execute_info/")) return null;
            var run = backtests.TryGetValue((string)fields["strategy_id"] ?? "", out var found) ? found : null;
            if (run == null) return Error(1, "no backtest with id " + fields["strategy_id"]);
            int.TryParse((string)fields["offset"], out var offset);
            if (path.EndsWith("/profile")) return Ok("strategy", "");
            if (path.Contains("/record/")) return new JObject { { "error_no", 0 }, { "error_info", "" }, { "offset", 0 }, { "data", new JObject() } };
            if (path.Contains("/log/"))
            {
                var text = (string)run["log"];
                return new JObject { { "error_no", 0 }, { "error_info", "" }, { "data", text.Substring(Math.Min(offset, text.Length)) }, { "offset", text.Length }, { "is_end", true } };
            }
            var rows = run["days"].Skip(offset).ToList();
            var detail = new JObject
            {
                { "columns", new JArray(DetailColumns) },
                { "index", new JArray(rows) },
                { "data", new JArray(rows.Select(d => new JArray(0, 0, 0, 0, 0, 0, 0, 0, 0, new JArray(), new JArray(), new JArray()))) }
            };
            return new JObject { { "error_no", 0 }, { "error_info", "" }, { "data", detail.ToString(Formatting.None) }, { "offset", offset + rows.Count }, { "is_end", true } };
        }

        /// <summary>
        /// The start and end dates that a request sends (start_date, end_date): null when both read and the end is not
        /// before the start, else the refusal of the range.
        /// </summary>
        private static JObject DateRange(JObject fields, out DateTime start, out DateTime end)
        {
            end = default(DateTime);
            if (DateTime.TryParse((string)fields["start_date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                && DateTime.TryParse((string)fields["end_date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out end) && end >= start)
                return null;
            return Error(2, "no date range: " + fields["start_date"] + " - " + fields["end_date"]);
        }

        /// <summary>A code's day K-lines between two dates, as the engine reads them (its "fileds" and "items"), or the refusal.</summary>
        private static JObject AnswerKLines(JObject fields)
        {
            var code = ((string)fields["market_product_code"] ?? "").Split('.');
            var market = code.Length != 2 ? null : KLineMarkets.TryGetValue(code[1], out var mic) ? mic : code[1];
            if (market == null || QuoteData.Shipped.Market(code[0]) != market) return Error(1, "no quote data of code " + fields["market_product_code"]);
            if ((string)fields["klinetype"] != "D") return Error(1, "no K-line type " + fields["klinetype"]);
            var refused = DateRange(fields, out var start, out var end);
            if (refused != null) return refused;
            var items = QuoteData.Shipped.KLines(code[0], QuoteData.DayMinutes, int.Parse(start.ToString("yyyyMMdd", CultureInfo.InvariantCulture)), int.Parse(end.ToString("yyyyMMdd", CultureInfo.InvariantCulture)))
                .Select(k => new JArray(k.Date.ToString(CultureInfo.InvariantCulture), k.Open, k.High, k.Low, k.Close, k.Volume, k.Amount, 0));
            return Ok("data", new JObject { { "fileds", new JArray(KLineFields) }, { "items", new JArray(items) } });
        }
    }
}
