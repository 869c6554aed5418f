/*
 * A ToolParameter extended with premium-rate thresholds, an entrust amount, and separate handicap
 * and close-type settings for the bond leg and the stock leg.
 */
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ConvertibleAutoArbitrageT0Parameter : ToolParameter
    {
        public double PremiumRate { get; set; }
        public double MinPremiumRate { get; set; }
        public int EntrustAmount { get; set; }

        public Handicap BondHandicap { get; set; }
        public Handicap StockHandicap { get; set; }
        public int BondCloseType { get; set; }
        public int StockCloseType { get; set; }
    }
}
