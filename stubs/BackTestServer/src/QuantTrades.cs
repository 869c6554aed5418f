// Stand-in for the quant server's trade resources that the quant screens' request client calls
// (/add/trade, /query/templateaccount/trades, /modify/templateaccount/name, /delete/trade) and the quant
// trade tool's refresh (/query/templateaccount/tradesex: a user's trades, each with the strategy it was
// added on; /query/trade/strategyex: a trade's strategy, from the kept strategies of QuantStrategies.cs):
// keeps the trades that clients add (running from the start, with a log line that says so: QuantTradeRuns.cs;
// one without a name, business type or frequency, which the trade tool's list names each by, is refused)
// and lists, renames and deletes them; it runs no trade. An add is answered with the state that its caller
// reads as a success: the template screens and the strategy mall, which send a template type, the client's
// success, with the new id under backtestId; the trade tool's add dialog, which sends none, "S", with the id
// under message, where the client then reads it. A delete answers the trade's rebuild settings of its add
// (is_rebuild, rebuild_time, rebuild_delete_persist), which the tool's restart sends with the trade added again.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private readonly List<JObject> trades = new List<JObject>();

        /// <summary>The reply to a quant trade resource, or null when the path is none of them.</summary>
        private JObject AnswerTrade(string path, JObject fields)
        {
            var id = (string)fields["id"];
            var found = Trade(id);
            var type = (string)fields["strategy_type"];
            switch (path)
            {
                case "add/trade":
                    var name = (string)fields["name"];
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty((string)fields["business_type"]) || string.IsNullOrEmpty((string)fields["frequency"]))
                        return State("failed", "message", "name, business_type and frequency are required");
                    var trade = new JObject
                    {
                        { "id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "name", name }, { "type", fields["type"] },
                        { "backtestContentId", id }, { "business_type", fields["business_type"] },
                        { "frequency", fields["frequency"] }, { "status", Running }, { "is_rebuild", fields["is_rebuild"] },
                        { "rebuild_time", fields["rebuild_time"] }, { "rebuild_delete_persist", fields["rebuild_delete_persist"] },
                        { "startTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }, { "user_id", fields["user_id"] }
                    };
                    trades.Add(trade);
                    Log(trade, "新建交易 " + name);
                    return fields["type"] == null ? State("S", "message", (string)trade["id"]) : State("success", "backtestId", (string)trade["id"]);
                case "query/templateaccount/trades":
                    return Ok("data", new JObject { { "trade_info", new JArray(trades.Where(t => type == null || (string)t["business_type"] == type)) } });
                case "query/templateaccount/tradesex":
                    var user = (string)fields["user_id"];
                    return Ok("data", new JObject { { "trade_info", new JArray(trades.Where(t => (user == null || (string)t["user_id"] == user)
                        && (type == null || (string)t["business_type"] == type)).Select(t => { var listed = (JObject)t.DeepClone(); listed["strategy"] = TradeStrategy(t); return listed; })) } });
                case "query/trade/strategyex":
                    var traded = Trade((string)fields["trade_id"]);
                    var strategy = traded == null ? null : TradeStrategy(traded);
                    return strategy == null ? Refused("no strategy of trade " + fields["trade_id"]) : Ok("data", strategy);
                case "modify/templateaccount/name":
                    if (found == null)
                        return State("failed", "message", "no trade with id " + id);
                    found["name"] = fields["name"];
                    return State("success", "id", id);
                case "delete/trade":
                    if (found == null)
                        return State("failed", "id", id);
                    trades.Remove(found);
                    tradeLogs.Remove(id);
                    var deleted = State("success", "id", id);
                    foreach (var rebuild in new[] { "is_rebuild", "rebuild_time", "rebuild_delete_persist" }) deleted[rebuild] = found[rebuild];
                    return deleted;
                default:
                    return null;
            }
        }

        /// <summary>The kept trade of an id, or null.</summary>
        private JObject Trade(string id) => trades.FirstOrDefault(t => (string)t["id"] == id);

        /// <summary>The kept strategy that a trade was added on, or null.</summary>
        private JObject TradeStrategy(JObject trade) => quantStrategies.FirstOrDefault(s => (string)s["id"] == (string)trade["backtestContentId"]);

        private static JObject State(string state, string name, string value) => new JObject { { "state", state }, { name, value } };

        /// <summary>A refused quant request: its reason, and no data.</summary>
        private static JObject Refused(string info) => new JObject { { "error_no", 1 }, { "error_info", info }, { "data", null } };
    }
}
