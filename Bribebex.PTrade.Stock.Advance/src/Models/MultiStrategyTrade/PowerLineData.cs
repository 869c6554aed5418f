/*
 * Holds one point of a series: the time, close, LP and HP passed to the public constructor, a
 * nullable PowerValue, five threshold values with fixed defaults, and status fields left for other
 * code to fill.
 */
namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    public class PowerLineData
    {
        /// <summary>
        /// Private, so every instance is built through the public constructor, which chains here to
        /// start PowerValue as null and set the thresholds to their defaults.
        /// </summary>
        private PowerLineData()
        {
            PowerValue = null;
            AttationValue = 0.5;
            BottomValue = 0.12;
            CleanValue = 3.9;
            Stage1Value = 3.61;
            Stage2Value = 3.52;
        }

        public PowerLineData(int time, double close, double lp, double hp)
            : this()
        {
            Time = time;
            ClosePrice = close;
            LP = lp;
            HP = hp;
        }

        public int Time { get; set; }

        public double ClosePrice { get; set; }

        public double LP { get; set; }

        public double HP { get; set; }

        public double? PowerValue { get; set; }

        public double AttationValue { get; set; }

        public double BottomValue { get; set; }

        public double CleanValue { get; set; }

        public double Stage1Value { get; set; }

        public double Stage2Value { get; set; }

        /// <summary>
        /// Neither constructor sets TrendStatus or the five flags, so they start at 0 and false.
        /// </summary>
        public int TrendStatus { get; set; }

        public bool LessBottom { get; set; }

        public bool LessAttation { get; set; }

        public bool GreatClean { get; set; }

        public bool GreatStage1 { get; set; }

        public bool GreatStage2 { get; set; }
    }
}
