/*
 * Holds six inputs for a manual order, in pairs: a future and a spot quantity, a FutureHandicap
 * and a Handicap level, and an integer offset for each of those levels. Every property stores its
 * value through the inherited GetValue/SetValue pair, keyed by a lambda naming the property, and
 * does no validation or range checking of its own.
 */
namespace SELLAFEN.FutureSpotArbitrage
{
    public class ManualParam : Region
    {
        /// <summary>
        /// 手工套利手数
        /// </summary>
        public int ManualFutureNumber { get { return GetValue(() => ManualFutureNumber); } set { SetValue(() => ManualFutureNumber, value); } }

        /// <summary>
        /// 手工套利手数
        /// </summary>
        public int ManualSpotNumber { get { return GetValue(() => ManualSpotNumber); } set { SetValue(() => ManualSpotNumber, value); } }
        /// <summary>
        /// 手工套利期指档位
        /// </summary>
        public FutureHandicap ManualFutureHandicap { get { return GetValue(() => ManualFutureHandicap); } set { SetValue(() => ManualFutureHandicap, value); } }
        /// <summary>
        /// 手工套利期指价格跳
        /// </summary>
        public int ManualFutureHandicapOffset { get { return GetValue(() => ManualFutureHandicapOffset); } set { SetValue(() => ManualFutureHandicapOffset, value); } }
        /// <summary>
        /// 手工套利现货档位
        /// </summary>
        public Handicap ManualSpotHandicap { get { return GetValue(() => ManualSpotHandicap); } set { SetValue(() => ManualSpotHandicap, value); } }
        /// <summary>
        /// 手工套利现货价格跳
        /// </summary>
        public int ManualSpotHandicapOffset { get { return GetValue(() => ManualSpotHandicapOffset); } set { SetValue(() => ManualSpotHandicapOffset, value); } }
    }
}
