// Stand-in for the smart-invest server that 036's screen calls (AIRobotLocalApi, on the paths that
// AIRobotStatic gives a client that is not the query server) and that 028's login logs in to: listens on
// this machine (also a program: SmartInvestServer.exe [port]), answers the login as the quant stand-in
// does (BackTestServer.QuantLogin), takes the AI date, and keeps each user's (u_id's) stock-picking schemes
// (factors): a save without a known factor id adds one under a new id, with one it changes that factor;
// it lists, reads and deletes them, each read built from the fields that the save sent. Replies are the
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
