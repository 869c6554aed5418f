// Stand-in for the BRINOLIA back-test service that the engine's start calls (/v1/build_plan/) and then
// polls (/v1/backtest_info/…/load/…, /v1/execute_info/…/log/…, …/record/…, …/profile): a plan is
// accepted under a new execute id when its dates read; its run is one detail row for each weekday of the
// plan's range, with no trades and zero returns (the stand-in has no market data and runs no strategy
// code), one log line that says so, no records and an empty profile; all of it is there at the first
// poll, which is the end.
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

        /// <summary>The reply to a BRINOLIA back-test resource, or null when the path is none of them.</summary>
        private JObject AnswerBacktest(string path, JObject fields)
        {
            if (path == "v1/build_plan")
            {
                if (!DateTime.TryParse((string)fields["start_date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var start)
                    || !DateTime.TryParse((string)fields["end_date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var end) || end < start)
                    return Error(2, "no date range: " + fields["start_date"] + " - " + fields["end_date"]);
                var id = (++lastId).ToString(CultureInfo.InvariantCulture);
                var days = Enumerable.Range(0, (end - start).Days + 1).Select(d => start.AddDays(d)).Where(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday).ToList();
                var log = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} 回测 {1}: {2:yyyy-MM-dd} - {3:yyyy-MM-dd}, {4} 个交易日 (无行情数据, 收益为 0)\n",
                    DateTime.Now, fields["strategy_id"], start, end, days.Count);
                backtests[id] = new JObject { { "days", new JArray(days) }, { "log", log } };
                return new JObject { { "error_no", 0 }, { "error_info", "" }, { "execute_id", id }, { "backtest", new JObject { { "execute_id", id } } } };
            }
            if (!path.StartsWith("v1/backtest_info/") && !path.StartsWith("v1/execute_info/")) return null;
            var run = backtests.TryGetValue((string)fields["strategy_id"] ?? "", out var found) ? found : null;
            if (run == null) return Error(1, "no backtest with id " + fields["strategy_id"]);
            int.TryParse((string)fields["offset"], out var offset);
            if (path.EndsWith("/profile")) return new JObject { { "error_no", 0 }, { "error_info", "" }, { "strategy", "" } };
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
    }
}
