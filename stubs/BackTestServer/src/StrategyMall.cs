// Stand-in for the strategy-mall resources that 025's quant request client (QuantizationHttpRequestApi)
// sends when the mall's trade screen starts and watches its strategy: the mall strategy's parameters (and
// the entrust panel's query of those last saved for a strategy), the trade-template strategy and the
// template's trade status (its stop is the trade stop of QuantTradeRuns.cs). Their paths, form fields and
// reply fields are the tokens that the client's hidden lookups give at run time: the stand-in asks the same
// lookups for them, once for each key, and keeps what they give (it decodes none). It keeps the parameters it
// is sent, numbers the template strategies, and answers the status of a user's newest trade (add/trade,
// QuantTrades.cs): 监控 while it runs, 启用 when there is none or it was stopped, the words the trade screen
// compares.
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private readonly List<NameValueCollection> mallParams = new List<NameValueCollection>();

        /// <summary>The reply to a strategy-mall resource, or null when the path is none of them.</summary>
        private JObject AnswerMall(string path, NameValueCollection form)
        {
            if (path == Hidden("Models.StringResource", "GetResources", 60608))
            {
                if (string.IsNullOrEmpty(form[Hidden("Models.StringResource", "GetResources", 62550)]))
                    return Error(1, "no strategy id");
                mallParams.Add(form);
                return Error(0, "");
            }
            if (path == Hidden("Models.StringResource", "GetResources", 61826))
            {
                // The parameters last saved for the strategy, one row each (the fields of the save beside its type, module and id).
                var key = Hidden("Models.StringResource", "GetResources", 62550);
                var saved = mallParams.LastOrDefault(p => !string.IsNullOrEmpty(form[key]) && p[key] == form[key]);
                var reply = new JObject { { Hidden("Models.StringResource", "GetResources", 57442), saved == null ? 1 : 0 },
                    { Hidden("Models.StringResource", "GetResources", 57462), saved == null ? "no parameters of strategy " + form[key] : "" } };
                var fixedFields = new[] { 58224, 60670, 62550 }.Select(k => Hidden("Models.StringResource", "GetResources", k));
                reply[Hidden("Models.StringResource", "GetResources", 34402)] = saved == null ? new JArray()
                    : new JArray(saved.AllKeys.Except(fixedFields).Select(k => new JObject { { "param_name", k }, { "param_value", saved[k] } }));
                return reply;
            }
            if (path == Hidden("Models.StringTable", "Get", 63702))
                return TemplateReply(new JProperty(Hidden("Models.StringTable", "Get", 30390), (++lastId).ToString(CultureInfo.InvariantCulture)));
            if (path == Hidden("Models.StringTable", "Get", 63780))
            {
                var trade = trades.LastOrDefault(t => (string)t["type"] == form[Hidden("Models.StringTable", "Get", 58224)]);
                if (trade == null || (int)trade["status"] == Stopped)
                    return TemplateReply(new JProperty(Hidden("Models.StringTable", "Get", 63836), "启用"));
                return TemplateReply(new JProperty(Hidden("Models.StringTable", "Get", 63836), "监控"),
                    new JProperty(Hidden("Models.StringTable", "Get", 31576), trade["id"]), new JProperty(Hidden("Models.StringTable", "Get", 63864), trade["name"]));
            }
            return null;
        }

        /// <summary>A trade-template reply: its error number and text, and the given fields, all under the client's tokens.</summary>
        private static JObject TemplateReply(params JProperty[] fields) =>
            new JObject(new object[] { new JProperty(Hidden("Models.StringTable", "Get", 57442), 0), new JProperty(Hidden("Models.StringTable", "Get", 57462), "") }.Concat(fields));

        /// <summary>What the hidden lookups have given, by lookup, method, key and assembly.</summary>
        private static readonly ConcurrentDictionary<(string, string, int, string), string> hiddenTokens = new ConcurrentDictionary<(string, string, int, string), string>();

        /// <summary>
        /// What one of a client's hidden lookups gives for a key (a class of the assembly, by default Bribebex.PTrade.Quantization),
        /// asked the first time and kept.
        /// </summary>
        private static string Hidden(string lookup, string method, int key, string assembly = "Bribebex.PTrade.Quantization") =>
            hiddenTokens.GetOrAdd((lookup, method, key, assembly), k =>
            {
                var name = k.Item1.StartsWith("Models.") ? "Bribebex.PTrade.Quantization." + k.Item1 : k.Item1;
                var type = Assembly.Load(k.Item4).GetType(name, true);
                return (string)type.GetMethod(k.Item2, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, new object[] { k.Item3 });
            });
    }
}
