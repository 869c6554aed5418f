/*
 * Holds the settings of a codeless back-test as a plain bag of public get/set properties, with no
 * logic or validation. Prices, funds and percentages are decimals, the two check flags and the
 * hold count are ints, and times are strings.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    public class CodelessBackTestParams
    {
        public string StrategyId { get; set; }
        public string StrategyName { get; set; }
        public decimal BuyPriceLow { get; set; }
        public decimal BuyPriceHigh { get; set; }
        public decimal ProfitPrice { get; set; }
        public decimal LossPrice { get; set; }
        public decimal ProfitPosition { get; set; }
        public decimal LossPosition { get; set; }
        public decimal BasicFund { get; set; }
        public decimal SinglePrecent { get; set; }
        public decimal SingleFund { get; set; }
        public int HoldNumber { get; set; }
        public int CheckAutoPurchase { get; set; }
        public int CheckAutoRepo { get; set; }
        /// <summary>
        /// The three time values are kept as raw strings, and nothing here parses them or checks
        /// their format.
        /// </summary>
        public string BuyTime { get; set; }
        public string SellTime { get; set; }
        public string TradeTime { get; set; }
    }
}
