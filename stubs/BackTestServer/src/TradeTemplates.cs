// Stand-in for the quant server's trade-template parameters that the quant screens' query-server
// client sends (api/v2/stock_quant/trade_template_params/add, /query, /del): keeps, per template
// type, the rows that clients add (each the fields it was sent besides the session, type and
// module; a row with the id of a kept row replaces it), lists them, narrowed by a "field=value"
// query type, and deletes the rows whose stock code (one of a comma-separated list) or id is given;
// a change is answered as the client reads a change (ErrorNo, ErrorInfo), a query with its rows.
// A row's stock code is also listed as "code", the name the stock lists read it under.
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private const string TemplateResource = "api/v2/stock_quant/trade_template_params/";
        private static readonly string[] TemplateFixedFields = { "sess", "type", "module", "qry_type" };
        private readonly Dictionary<string, List<JObject>> templates = new Dictionary<string, List<JObject>>();

        /// <summary>The reply to a trade-template resource, or null when the path is none of them.</summary>
        private JObject AnswerTemplate(string path, JObject fields)
        {
            if (!path.StartsWith(TemplateResource)) return null;
            var type = (string)fields["type"] ?? "";
            if (!templates.TryGetValue(type, out var rows)) templates[type] = rows = new List<JObject>();
            var row = new JObject(fields.Properties().Where(p => !TemplateFixedFields.Contains(p.Name)));
            switch (path.Substring(TemplateResource.Length))
            {
                case "add":
                    var id = Id(row);
                    if (id != null) rows.RemoveAll(r => Id(r) == id);
                    rows.Add(row);
                    return Changed();
                case "query":
                    var filter = ((string)fields["qry_type"] ?? "").Split(new[] { '=' }, 2);
                    var found = rows.Where(r => filter.Length < 2 || (string)r[filter[0].ToLowerInvariant()] == filter[1])
                        .Select(r => { var listed = (JObject)r.DeepClone(); if (r["stock_code"] != null) listed["code"] = r["stock_code"]; return listed; });
                    return Ok("result", new JArray(found));
                case "del":
                    var codes = ((string)row["stock_code"] ?? "").Split(',');
                    var gone = Id(row);
                    rows.RemoveAll(r => codes.Contains((string)r["stock_code"]) || (gone != null && Id(r) == gone));
                    return Changed();
                default:
                    return null;
            }
        }

        private static string Id(JObject row) => (string)row["id"];

        /// <summary>An add's or delete's reply, in the envelope the client reads for a change.</summary>
        private static JObject Changed() => new JObject { { "ErrorNo", 0 }, { "ErrorInfo", "" } };
    }
}
