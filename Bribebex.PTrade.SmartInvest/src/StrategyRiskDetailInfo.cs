/*
 * Holds only the six indus_ma*_up integers, which are also found on StrategyModelDetailInfo.
 */
namespace Bribebex.PTrade.SmartInvest
{
    public class StrategyRiskDetailInfo
    {
        /// <summary>
        /// Each value is set to zero explicitly, which int auto-properties would hold anyway, so a
        /// new instance starts with all six at zero.
        /// </summary>
        public StrategyRiskDetailInfo()
        {
            indus_ma5_up = 0;
            indus_ma10_up = 0;
            indus_ma20_up = 0;
            indus_ma30_up = 0;
            indus_ma60_up = 0;
            indus_ma120_up = 0;
        }
        public int indus_ma5_up { get; set; }
        public int indus_ma10_up { get; set; }
        public int indus_ma20_up { get; set; }
        public int indus_ma30_up { get; set; }
        public int indus_ma60_up { get; set; }
        public int indus_ma120_up { get; set; }
    }
}
