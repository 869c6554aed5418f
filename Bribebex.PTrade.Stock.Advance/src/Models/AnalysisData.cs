/*
 * Plain data holder pairing an integer InitDate with total asset, net value and drawdown figures.
 */
namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class AnalysisData
    {
        public int InitDate { get; set; }
        public double TotalAsset { get; set; }
        public double NetValue { get; set; }
        public double DrawDown { get; set; }
    }
}
