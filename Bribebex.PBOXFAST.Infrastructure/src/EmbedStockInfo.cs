/*
 * Identifies a stock by market number and code, read from helper messages and serialized under the
 * JSON names market and code.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.PBOXFAST.Infrastructure
{
    [Serializable]
    public class EmbedStockInfo
    {
        /// <summary>
        /// 市场类型
        /// </summary>
        [JsonProperty("market")]
        public int MarketType { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        [JsonProperty("code")]
        public string StockCode { get; set; }
    }
}
