// Stand-in for the quant server's trade resources that the quant screens' request client calls
// (/add/trade, /query/templateaccount/trades, /modify/templateaccount/name, /delete/trade): keeps
// the trades that clients add and lists, renames and deletes them; it runs no trade.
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
            var found = trades.FirstOrDefault(t => (string)t["id"] == id);
            switch (path)
            {
                case "add/trade":
                    var name = (string)fields["name"];
                    if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty((string)fields["business_type"]))
                        return State("failed", "message", "name and business_type are required");
                    var trade = new JObject
                    {
                        { "id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "name", name }, { "type", fields["type"] },
                        { "backtestContentId", id }, { "business_type", fields["business_type"] },
                        { "frequency", fields["frequency"] }, { "status", 0 },
                        { "startTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
                    };
                    trades.Add(trade);
                    return State("success", "backtestId", (string)trade["id"]);
                case "query/templateaccount/trades":
                    var type = (string)fields["strategy_type"];
                    return new JObject { { "error_no", 0 }, { "error_info", "" },
                        { "data", new JObject { { "trade_info", new JArray(trades.Where(t => type == null || (string)t["business_type"] == type)) } } } };
                case "modify/templateaccount/name":
                    if (found == null)
                        return State("failed", "message", "no trade with id " + id);
                    found["name"] = fields["name"];
                    return State("success", "id", id);
                case "delete/trade":
                    if (found == null)
                        return State("failed", "id", id);
                    trades.Remove(found);
                    return State("success", "id", id);
                default:
                    return null;
            }
        }

        private static JObject State(string state, string name, string value) => new JObject { { "state", state }, { name, value } };
    }
}
