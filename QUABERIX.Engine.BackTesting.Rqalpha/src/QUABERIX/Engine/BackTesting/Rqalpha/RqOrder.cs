/*
 * Describes one order reported by the backtest and maps its JSON fields onto typed properties.
 */
using System;
using Newtonsoft.Json;

namespace QUABERIX.Engine.BackTesting.Rqalpha 
{
   public class RqOrder
    {
        [JsonProperty("Index")]
        public int Index { get; set; }
        /// <summary>
        /// Ignored by the serializer; it is filled only through the DateTime setter below when the
        /// JSON "Time" field is read.
        /// </summary>
        [JsonIgnore]
        public DateTime Time { get; set; }
        [JsonProperty("OrderId")]
        public string OrderId { get; set; }
        [JsonProperty("Direction")]
        public string Direction { get; set; }
        [JsonProperty("Symbol")]
        public string Symbol { get; set; }
        [JsonProperty("Price")]
        public decimal Price { get; set; }
        /// <summary>
        /// The JSON field "Quantity" is stored here as Amount.
        /// </summary>
        [JsonProperty("Quantity")]
        public decimal Amount { get; set; }

        [JsonProperty("Value")]
        public decimal Value { get; set; }

        [JsonProperty("Cost")]
        public decimal Cost { get; set; }
        /// <summary>
        /// Write-only property that receives the JSON "Time" string and turns it into the Time
        /// value.
        /// </summary>
        [JsonProperty("Time")]
        public string DateTime
        {
            set
            {
                // Strings of eight characters or fewer are ignored and leave Time at its default.
                // For example, a date-only string like "20240105" is skipped, while a full
                // date-and-time string is parsed.
                if (value.Length > 8)
               this.Time = Convert.ToDateTime(value);
            }
        }
    }
}
