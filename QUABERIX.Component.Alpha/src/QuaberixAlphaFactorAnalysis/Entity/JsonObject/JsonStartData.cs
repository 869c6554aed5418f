/*
 * Pairs a user and batch with backtest info keyed by integer, plus a record for one gear's
 * backtest id.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    class JsonStartDataObject
    {
        public string user_id { get; set; }
        public string batch_id { get; set; }
        /// <summary>
        /// Values are plain strings, not JsonStartBacktestInfo objects, so any structure inside
        /// them needs a separate parse.
        /// </summary>
        public Dictionary<int, string> backtest_info { get; set; }

    }

    class JsonStartBacktestInfo
    {
        public string gear_no { get; set; }
        public string backtest_id { get; set; }
    }
}
