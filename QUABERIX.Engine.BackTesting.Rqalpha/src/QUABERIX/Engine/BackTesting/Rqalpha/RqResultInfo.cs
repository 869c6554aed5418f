/*
 * Holds the full result of one backtest as read from JSON: the orders, the holdings, a table of
 * total-performance figures, and per-day series of income, benchmark and order amounts together
 * with their dates.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    public class RqResultInfo
    {
        /// <summary>
        /// Public fields rather than properties; JsonProperty maps them the same way.
        /// </summary>
        [JsonProperty(PropertyName = "Order")]
        public List<RqOrder> Order;
        [JsonProperty(PropertyName = "Holding")]
        public List<ResultHolding> Holding;

        /// <summary>
        /// Keys and values stay strings; nothing here parses them into numbers.
        /// </summary>
        [JsonProperty(PropertyName = "TotalPerformance")] 
        public Dictionary<string, string> TotalPerformance;

        /// <summary>
        /// Filled from "excess_income" although the property is named ActualProfit.
        /// </summary>
        [JsonProperty(PropertyName = "excess_income")]
        public decimal[] ActualProfit { get; set; }

        [JsonProperty(PropertyName = "acc_income")]
        public decimal[] AlgorithmProfit { get; set; }

        [JsonProperty(PropertyName = "acc_benchmark")]
        public decimal[] BenchmarkProfit { get; set; }

        [JsonProperty(PropertyName = "daily_order_buy")]
        public decimal[] DailyOrderBuy { get; set; }
        [JsonProperty(PropertyName = "daily_order_sell")]
        public decimal[] DailyOrderSell { get; set; }

        [JsonProperty(PropertyName = "day_income")]
        public decimal[] DailyProfitLoss { get; set; }

        [JsonProperty(PropertyName = "date")]
        public string[] TradeTime { get; set; }

        [JsonProperty(PropertyName = "profile")]
        public string Profile { get; set; }
        /// <summary>
        /// Has no JsonProperty, so the serializer uses its default name "Period" for it.
        /// </summary>
        public RunPeriod Period { get; set; }

        /// <summary>
        /// Filled from the JSON field "total_time".
        /// </summary>
        [JsonProperty(PropertyName = "total_time")]
        public double cost_time { get; set; }
    }
}
