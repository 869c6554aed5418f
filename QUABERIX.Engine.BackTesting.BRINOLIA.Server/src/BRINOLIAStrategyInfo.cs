/*
 * Holds one strategy record for the BRINOLIA engine as exchanged in snake_case JSON, mapping each
 * key through JsonProperty onto a property of the StrategyInfo base or onto a field of its own.
 * Almost every property is a plain wrapper around its field. UserVariables is the exception: its
 * setter parses a JSON array of [name, value, description] triples and adds one LiveParam per
 * triple to the inherited Params collection. Because the parsing happens in that setter, assigning
 * the string fills Params, whether a deserializer assigns it or a caller does. ReadOnly shares its
 * flag with IsDemo.
 */
using QUABERIX.Engine.BackTesting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    public class BRINOLIAStrategyInfo : StrategyInfo
    {
        /// <summary>
        /// Backing fields, each read and written through the property of the same name below;
        /// isDemo is also reached through ReadOnly.
        /// </summary>
        private string createTime;
        private string strategyName;
        private string benchmark;
        private string universe;
        private DateTime endDate;
        private int backtestCount;
        private string frequency;
        private string strategyId;
        private string businessType;
        private string remark;
        private string userId;
        private string strategyContent;
        private DateTime lastTime;
        private DateTime startDate;
        private string versionsCount;
        private string runType;
        private string revision;
        private string startBalance;
        private double stockStartBalance;
        private double futureStartBalance;
        private bool isDemo;
        private string userVariables;

        public BRINOLIAStrategyInfo()
        {
            // Sets the engine name on every instance at construction, before a deserializer
            // assigns any JSON values through the setters.
            this.StrategyEngine = "BRINOLIA";
        }

        [JsonProperty("create_time")]
        public string CreateTime
        {
            get
            {
                return this.createTime;
            }
            set
            {
                this.createTime = value;
            }
        }

        [JsonProperty("strategy_name")]
        public override string StrategyName
        {
            get
            {
                return this.strategyName;
            }
            set
            {
                this.strategyName = value;
            }
        }

        [JsonProperty("benchmark")]
        public override string Benchmark
        {
            get
            {
                return this.benchmark;
            }
            set
            {
                this.benchmark = value;
            }
        }

        [JsonProperty("universe")]
        public override string Universe
        {
            get
            {
                return this.universe;
            }
            set
            {
                this.universe = value;
            }
        }

        [JsonProperty("end_date")]
        public override DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
            }
        }

        /// <summary>
        /// The JSON key run_counts feeds the base BacktestCount, so here the key and the property
        /// names differ.
        /// </summary>
        [JsonProperty("run_counts")]
        public override int BacktestCount
        {
            get
            {
                return this.backtestCount;
            }
            set
            {
                this.backtestCount = value;
            }
        }

        [JsonProperty("frequency")]
        public override string Frequency
        {
            get
            {
                return this.frequency;
            }
            set
            {
                this.frequency = value;
            }
        }

        [JsonProperty("strategy_id")]
        public override string StrategyId
        {
            get
            {
                return this.strategyId;
            }
            set
            {
                this.strategyId = value;
            }
        }

        [JsonProperty("business_type")]
        public override string BusinessType
        {
            get
            {
                return this.businessType;
            }
            set
            {
                this.businessType = value;
            }
        }

        [JsonProperty("remark")]
        public string Remark
        {
            get
            {
                return this.remark;
            }
            set
            {
                this.remark = value;
            }
        }

        [JsonProperty("user_id")]
        public string UserId
        {
            get
            {
                return this.userId;
            }
            set
            {
                this.userId = value;
            }
        }

        /// <summary>
        /// The JSON key content maps to the base StrategyContent.
        /// </summary>
        [JsonProperty("content")]
        public override string StrategyContent
        {
            get
            {
                return this.strategyContent;
            }
            set
            {
                this.strategyContent = value;
            }
        }

        [JsonProperty("last_time")]
        public DateTime LastTime
        {
            get
            {
                return this.lastTime;
            }
            set
            {
                this.lastTime = value;
            }
        }

        [JsonProperty("start_date")]
        public override DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        [JsonProperty("versions_count")]
        public string VersionsCount
        {
            get
            {
                return this.versionsCount;
            }
            set
            {
                this.versionsCount = value;
            }
        }

        [JsonProperty("run_type")]
        public string RunType
        {
            get
            {
                return this.runType;
            }
            set
            {
                this.runType = value;
            }
        }

        [JsonProperty("revision")]
        public string Revision
        {
            get
            {
                return this.revision;
            }
            set
            {
                this.revision = value;
            }
        }

        /// <summary>
        /// The overall starting balance is kept as text, while the stock and futures starting
        /// balances below are doubles.
        /// </summary>
        [JsonProperty("start_balance")]
        public override string StartBalance
        {
            get
            {
                return this.startBalance;
            }
            set
            {
                this.startBalance = value;
            }
        }

        [JsonProperty("stock_start_balance")]
        public override double StockStartBalance
        {
            get
            {
                return this.stockStartBalance;
            }
            set
            {
                this.stockStartBalance = value;
            }
        }

        [JsonProperty("future_start_balance")]
        public override double FutureStartBalance
        {
            get
            {
                return this.futureStartBalance;
            }
            set
            {
                this.futureStartBalance = value;
            }
        }

        [JsonProperty("is_demo")]
        public bool IsDemo
        {
            get
            {
                return this.isDemo;
            }
            set
            {
                this.isDemo = value;
            }
        }

        [JsonProperty("user_variables")]
        public string UserVariables
        {
            get
            {
                return this.userVariables;
            }
            set
            {
                // Returning when the value is unchanged stops a repeated assignment of the same
                // string from adding its parameters to Params a second time.
                if (value == this.userVariables)
                    return;
                this.userVariables = value;
                // A null or empty value is stored but not parsed, so it adds no parameters.
                if (string.IsNullOrEmpty(this.userVariables))
                    return;
                // The try covers the whole parse: JSON that is not a top-level array, or a value
                // that cannot be converted, ends the loop without an exception reaching the
                // caller, and parameters added before that point remain. The setter only adds, so
                // entries from an earlier value stay in Params.
                try
                {
                    // OfType skips top-level elements that are not arrays. Example:
                    // [["lots",3,"size"],["ratio",0.5,"r"],"x",["a",1]] yields an Int param lots=3
                    // and a Decimal param ratio=0.5. The "x" element is not an array and ["a",1]
                    // has only two items, so both are skipped.
                    foreach (JArray jarray in JArray.Parse(this.userVariables).OfType<JArray>())
                    {
                        if (jarray.Count == 3)
                        {
                            // Index 0 holds the name and index 2 the description. Index 1 holds
                            // the value, and its JSON token type chooses the value type.
                            string name = jarray[0].Value<string>();
                            string description = jarray[2].Value<string>();
                            // Only these four token types produce a parameter. Null, objects,
                            // nested arrays and ISO date-like strings (which the parser reads as
                            // Date tokens) at index 1 are passed over without a parameter.
                            switch (jarray[1].Type)
                            {
                                case JTokenType.Integer:
                                    this.Params.Add(new StrategyParam(StrategyParamType.LiveParam, StrategyValueType.Int, string.Empty, name, jarray[1].Value<int>(), description));
                                    break;
                                // A number with a fraction or an exponent is a Float token and is
                                // stored as a decimal, so 3 becomes Int but 3.0 becomes Decimal.
                                case JTokenType.Float:
                                    this.Params.Add(new StrategyParam(StrategyParamType.LiveParam, StrategyValueType.Decimal, string.Empty, name, jarray[1].Value<decimal>(), description));
                                    break;
                                case JTokenType.String:
                                    this.Params.Add(new StrategyParam(StrategyParamType.LiveParam, StrategyValueType.String, string.Empty, name, jarray[1].Value<string>(), description));
                                    break;
                                case JTokenType.Boolean:
                                    this.Params.Add(new StrategyParam(StrategyParamType.LiveParam, StrategyValueType.Boolean, string.Empty, name, jarray[1].Value<bool>(), description));
                                    break;
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// ReadOnly has no JSON key of its own and uses the same isDemo flag as IsDemo, so a demo
        /// strategy reports itself read-only and setting either property changes both.
        /// </summary>
        public override bool ReadOnly
        {
            get
            {
                return this.IsDemo;
            }
            set
            {
                this.IsDemo = value;
            }
        }
    }
}
