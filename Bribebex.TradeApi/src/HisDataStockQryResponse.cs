/*
 * Response to the stock suspension query. Unlike the other responses, its six members are plain
 * auto-properties, and MarketValue is a double.
 */
using System;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询股票停牌信息响应
    /// </summary>
    public class HisDataStockQryResponse : Response
    {
        public String FundAccount { get; set; }

        public string StockAccount { get; set; }

        public string ExchangeType { get; set; }

        public string StockCode { get; set; }

        public Double MarketValue { get; set; }

        public string PositionStr { get; set; }
    }
}
