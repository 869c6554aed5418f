/*
 * Turns a paged server reply into StrategyDetailInfo objects, one per date. The reply's data field
 * holds a JSON table with column names, a date index and one row per date. GetDetails parses that
 * string into StrategyDetail and finds each known column's position by name once. It then walks
 * the rows lazily, reading the metrics, the R_-prefixed custom columns, transactions, positions
 * and orders from each row. Positions not of the literal type are split into separate long and
 * short entries with a per-unit cost, and nothing here reads Offset or IsEnd.
 */
using QUABERIX.Engine.BackTesting.BRINOLIA.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.BRINOLIA.Server
{
    /// <summary>
    /// Extends CommonResponse with the detail payload as raw text and two paging fields.
    /// </summary>
    public class StrategyDetailResponse : CommonResponse
    {
        /// <summary>
        /// Raw JSON text of a StrategyDetail table, parsed only when GetDetails is enumerated.
        /// </summary>
        [JsonProperty("data")]
        public string Data { get; set; }

        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("is_end")]
        public bool IsEnd { get; set; }

        /// <summary>
        /// Iterator, so nothing runs until enumeration, and each new enumeration parses Data again.
        /// It yields nothing when Data is null, empty or not valid StrategyDetail JSON; otherwise
        /// it yields exactly one item per entry in Index.
        /// </summary>
        public IEnumerable<StrategyDetailInfo> GetDetails()
        {
            if (string.IsNullOrEmpty(this.Data))
            {
                yield break;
            }
            StrategyDetail details = null;
            try
            {
                details = JsonConvert.DeserializeObject<StrategyDetail>(this.Data);
            }
            catch
            {
                // A parse failure ends the sequence quietly instead of throwing to the caller.
                yield break;
            }
            // Positions are looked up once so each row can be read by position. A missing column
            // gives -1, and reading that position from a row throws inside the per-row try, so the
            // row keeps only the fields set before that point.
            var strategyPeriodReturnIndex = Array.IndexOf(details.Columns, "algorithm_period_return");
            var benchmarkPeriodReturnIndex = Array.IndexOf(details.Columns, "benchmark_period_return");
            var alphaIndex = Array.IndexOf(details.Columns, "alpha");
            var betaIndex = Array.IndexOf(details.Columns, "beta");
            var sharpeIndex = Array.IndexOf(details.Columns, "sharpe");
            var sortinoIndex = Array.IndexOf(details.Columns, "sortino");
            var excessReturnsIndex = Array.IndexOf(details.Columns, "excess_returns");
            var maxDrawdownIndex = Array.IndexOf(details.Columns, "max_drawdown");
            var pnlIndex = Array.IndexOf(details.Columns, "pnl");
            // Custom columns are those starting with R_, and the prefix is stripped to form the
            // record key, so a column R_cash gives key cash. recordIndices holds each one's
            // position in the same order.
            var recordIndexes = details.Columns.Where(a => a.StartsWith("R_")).Select(a => a.Substring(2)).ToArray();
            var recordIndices = recordIndexes.Select(a => Array.IndexOf(details.Columns, "R_" + a)).ToArray();
            var transactionsIndex = Array.IndexOf(details.Columns, "transactions");
            var positionsIndex = Array.IndexOf(details.Columns, "positions");
            var ordersIndex = Array.IndexOf(details.Columns, "orders");
            // Row i of Data is read as belonging to Index[i], and only the date part of that index
            // value is kept.
            for (int i = 0; i < details.Index.Length; i++)
            {
                StrategyDetailInfo result = new StrategyDetailInfo();
                try
                {
                    result.DateTime = details.Index[i].Date;
                    // A JSON null cell reads as null and becomes 0.0 through ??, so an empty value
                    // looks the same as a real zero.
                    result.AlgorithmPeriodReturn = details.Data[i][strategyPeriodReturnIndex].Value<double?>() ?? 0.0;
                    result.BenchmarkPeriodReturn = details.Data[i][benchmarkPeriodReturnIndex].Value<double?>() ?? 0.0;
                    result.Alpha = details.Data[i][alphaIndex].Value<double?>() ?? 0.0;
                    result.Beta = details.Data[i][betaIndex].Value<double?>() ?? 0.0;
                    result.Sharpe = details.Data[i][sharpeIndex].Value<double?>() ?? 0.0;
                    result.Sortino = details.Data[i][sortinoIndex].Value<double?>() ?? 0.0;
                    // Returns is filled from the excess_returns column.
                    result.Returns = details.Data[i][excessReturnsIndex].Value<double?>() ?? 0.0;
                    result.MaxDrawdown = details.Data[i][maxDrawdownIndex].Value<double?>() ?? 0.0;
                    result.Pnl = details.Data[i][pnlIndex].Value<double?>() ?? 0.0;
                    result.Records = new RecordInfo[recordIndexes.Length];
                    for (int j = 0; j < recordIndexes.Length; j++)
                    {
                        result.Records[j] = new RecordInfo
                        {
                            Key = recordIndexes[j],
                            Value = details.Data[i][recordIndices[j]].Value<double?>() ?? 0.0
                        };
                    }
                    // A null transactions cell gives an empty array, so the loop below never sees
                    // null.
                    result.Transactions = details.Data[i][transactionsIndex].ToObject<FlyTranscation[]>() ?? new FlyTranscation[0];
                    foreach (var item in result.Transactions)
                    {
                        // UTC times keep their clock reading and are marked local, so the result
                        // does not depend on the machine's time zone.
                        if (item.CreateTime.Kind == DateTimeKind.Utc)
                        {
                            item.CreateTime = DateTime.SpecifyKind(item.CreateTime, DateTimeKind.Local);
                        }
                    }
                    var positions = new List<FlyPosition>();
                    // Each source position becomes zero, one or two output entries.
                    foreach (var position in details.Data[i][positionsIndex].ToObject<FlyPosition[]>() ?? new FlyPosition[0])
                    {
                        // Positions of this literal type are passed through as they are, only
                        // marked long.
                        if (position.Type == "期货")
                        {
                            position.Side = "long";
                            positions.Add(position);
                        }
                        else
                        {
                            // Other positions carry long and short legs together, and each nonzero
                            // leg becomes its own entry with HoldAmount set to that leg's amount.
                            if (position.LongAmount != 0)
                            {
                                // CostBasis turns the leg's total cost into a per-unit price, so a
                                // total of 30000 with multiplier 10 and amount 3 gives 30000 / 10
                                // / 3 = 1000.
                                var longPositon = new FlyPosition()
                                {
                                    Date = position.Date,
                                    StockCode = position.StockCode,
                                    HoldAmount = position.LongAmount,
                                    ContractMultiplier = position.ContractMultiplier,
                                    CostBasis = position.LongCostBasis / position.ContractMultiplier / position.LongAmount,
                                    LastPrice = position.LastPrice,
                                    Type = position.Type,
                                    Side = "long"
                                };
                                positions.Add(longPositon);
                            }
                            // When both legs are nonzero a long entry is added first and then a
                            // short one; when both are zero nothing is added.
                            if (position.ShortAmount != 0)
                            {
                                var shortPositon = new FlyPosition()
                                {
                                    Date = position.Date,
                                    StockCode = position.StockCode,
                                    HoldAmount = position.ShortAmount,
                                    ContractMultiplier = position.ContractMultiplier,
                                    CostBasis = position.ShortCostBasis / position.ContractMultiplier / position.ShortAmount,
                                    LastPrice = position.LastPrice,
                                    Type = position.Type,
                                    Side = "short"
                                };
                                positions.Add(shortPositon);
                            }
                        }
                    }
                    result.Positions = positions.ToArray();
                    result.Orders = details.Data[i][ordersIndex].ToObject<FlyOrder[]>() ?? new FlyOrder[0];
                }
                catch
                {
                }
                // This is reached even after a caught failure, so every index entry yields one
                // result, possibly only partly filled.
                yield return result;
            }
        }
    }

    /// <summary>
    /// Shape of the JSON table inside the reply's data text. Columns names each cell position,
    /// Index gives one date per row, and Data holds the rows as JSON arrays.
    /// </summary>
    public class StrategyDetail
    {
        [JsonProperty("columns")]
        public string[] Columns
        {
            get;
            set;
        }

        [JsonProperty("index")]
        public DateTime[] Index
        {
            get;
            set;
        }

        [JsonProperty("data")]
        public JArray[] Data
        {
            get;
            set;
        }
    }
}
