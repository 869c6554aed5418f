// Stand-in for the SELDERIA engine's factor categories (/shell!category: listed with GET, added with POST,
// renamed with PUT, deleted with DELETE), which the back-test tool's strategy manager loads as it starts,
// and its demo strategy (/shell!display?window=tryMode), from which the manager makes a new default
// strategy. The categories start as the six that the client's FactorStrategy.CategoryId names (ids 0 to 5);
// an added or renamed one needs a name, an added one a kept parent if it names one; the name and parent
// fields are the tokens of 057's hidden lookup, which the stand-in asks at run time. Each demo display keeps
// a new strategy named 演示策略 among the SELDERIA strategies (the temporary strategy that the engine's
// console entry deletes).
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace BackTestServer
{
    public sealed partial class BackTestStandInServer
    {
        private static readonly string[] FactorCategoryNames = { "因子指数", "选股策略", "择时策略", "因子策略", "因子择时策略", "因子监控" };

        private readonly List<JObject> factorCategories = FactorCategoryNames.Select((name, i) => new JObject
            { { "category_id", i.ToString(CultureInfo.InvariantCulture) }, { "category_name", name }, { "parent_id", null } }).ToList();
        private int lastCategoryId = FactorCategoryNames.Length - 1;

        /// <summary>The reply to a SELDERIA category or demo resource, or null when the path is none of them.</summary>
        private JObject AnswerSelderia(string path, string method, NameValueCollection form, string user)
        {
            if (path == "shell!display" && form["window"] == "tryMode")
            {
                var demo = new JObject
                {
                    { "strategy_id", (++lastId).ToString(CultureInfo.InvariantCulture) }, { "strategy_name", "演示策略" },
                    { "content", "# 演示策略\ndef init(context):\n    pass\n" }, { "start_date", "2017-01-01" }, { "end_date", "2017-12-31" },
                    { "user_id", user }, { "create_time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) }
                };
                strategies[SelderiaResource].Add(demo);
                return Ok("factor_strategy", demo);
            }
            if (path != "shell!category") return null;
            var id = form["shellCategoryId"];
            var found = factorCategories.FirstOrDefault(c => (string)c["category_id"] == id);
            var name = form[Hidden("ResourceLookup.StringTable", "eNSZiu77fi", 588, "QUABERIX.Engine.BackTesting.SELDERIA.Server")];
            if (method == "GET") return Ok("category_list", new JArray(factorCategories));
            if (method == "POST")
            {
                var parent = form[Hidden("ResourceLookup.StringTable", "eNSZiu77fi", 618, "QUABERIX.Engine.BackTesting.SELDERIA.Server")];
                if (string.IsNullOrEmpty(name)) return Error(1, "no category name");
                if (!string.IsNullOrEmpty(parent) && factorCategories.All(c => (string)c["category_id"] != parent)) return Error(1, "no category with id " + parent);
                var added = new JObject { { "category_id", (++lastCategoryId).ToString(CultureInfo.InvariantCulture) }, { "category_name", name }, { "parent_id", parent } };
                factorCategories.Add(added);
                return Ok("category", added);
            }
            if (found == null) return Error(1, "no category with id " + id);
            if (method == "PUT")
            {
                if (string.IsNullOrEmpty(name)) return Error(1, "no category name");
                found["category_name"] = name;
            }
            else if (method == "DELETE") factorCategories.Remove(found);
            else return Error(405, "method not allowed: " + method);
            return Ok("category", found);
        }
    }
}
