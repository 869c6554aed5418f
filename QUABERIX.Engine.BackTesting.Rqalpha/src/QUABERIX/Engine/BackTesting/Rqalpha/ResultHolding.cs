/*
 * Holds one position row from a backtest result: the stock, how much is held, prices, fees, market
 * value, accumulated earning and when the row applies.
 */
using System;

namespace QUABERIX.Engine.BackTesting.Rqalpha
{
    /// <summary>
    /// Plain property bag filled from result data.
    /// </summary>
    public class ResultHolding
    {
        public int Index { get; set; }
        public decimal Holding { get; set; }
        public decimal AccumulatedEarning { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
        public decimal OpenAvgPrice { get; set; }
        public string StockCode { get; set; }
        public decimal LastPrice { get; set; }
        public decimal Fee { get; set; }
        public decimal MarketValue { get; set; }
    }
}
