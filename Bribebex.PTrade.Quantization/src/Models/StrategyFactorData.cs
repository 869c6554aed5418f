/*
 * Holds one strategy factor that can be selected and bounded by optional upper and lower limits,
 * with an optional unit label. Its values go through BindableBase's GetValue and SetValue.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 策略因子信息
    /// </summary>
    public class StrategyFactorData : BindableBase
    {
        /// <summary>
        /// The unit defaults to null, so a factor without a unit can be built from just an id and a
        /// name.
        /// </summary>
        public StrategyFactorData(string id, string name, string unit = null)
        {
            IsChecked = false;
            FactorID = id;
            FactorName = name;
            // Both limits start as null rather than zero, so an unset bound stays distinct from an
            // explicit 0. Nothing here checks that LowValue is at most HighValue.
            HighValue = null;
            LowValue = null;
            FactorUnit = unit;
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 因子Id
        /// </summary>
        public string FactorID { get { return GetValue(() => FactorID); } set { SetValue(() => FactorID, value); } }

        /// <summary>
        /// 因子名
        /// </summary>
        public string FactorName { get { return GetValue(() => FactorName); } set { SetValue(() => FactorName, value); } }

        /// <summary>
        ///上限值
        /// </summary>
        public decimal? HighValue { get { return GetValue(() => HighValue); } set { SetValue(() => HighValue, value); } }

        /// <summary>
        /// 下限值
        /// </summary>
        public decimal? LowValue { get { return GetValue(() => LowValue); } set { SetValue(() => LowValue, value); } }

        /// <summary>
        /// 单位
        /// </summary>
        public string FactorUnit { get { return GetValue(() => FactorUnit); } set { SetValue(() => FactorUnit, value); } }

    }
}
