/*
 * Carries backtest inputs as plain settable properties, with no validation and only the language
 * defaults of null and zero.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    public class BackTestParamsV1
    {
        public string StrategyIds { get; set; }
        public decimal BuyPrice { get; set; }
        public decimal ProfitPrice { get; set; }
        public decimal LossPrice { get; set; }
        public decimal BasicFund { get; set; }
        public decimal SinglePrecent { get; set; }
        public decimal SingleFund { get; set; }
        public int HoldNumber { get; set; }
        /// <summary>
        /// An int rather than a bool, so nothing here limits it to zero and one.
        /// </summary>
        public int CheckAutoPurchase { get; set; }
        public int CheckAutoRepo { get; set; }
    }
}
