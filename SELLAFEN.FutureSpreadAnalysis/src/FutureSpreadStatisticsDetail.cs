/*
 * Holds seven nullable statistics for one spread series as bindable view-model properties. Each
 * property hands both storage and change notification to ViewModelBase through GetValue and
 * SetValue, passing a lambda that names the property itself.
 */
using SELLAFEN.FutureSpreadAnalysis.Themes;
using TORREBEX.WPF.Core;

namespace SELLAFEN.FutureSpreadAnalysis
{
    /// <summary>
    /// 期货套利模型统计三个指标详情
    /// </summary>
    public class FutureSpreadStatisticsDetail : ViewModelBase
    {
        /// <summary>
        /// 当前统计区间期现基差的方差
        /// </summary>
        public double? TotalVariance
        {
            get => GetValue(() => TotalVariance);
            set => SetValue(() => TotalVariance, value);
        }

        /// <summary>
        /// 当前统计区间期现基差的标准差
        /// </summary>
        public double? TotalStandardDeviation
        {
            get => GetValue(() => TotalStandardDeviation);
            set => SetValue(() => TotalStandardDeviation, value);
        }

        /// <summary>
        /// 当前统计区间期现基差的均值
        /// </summary>
        public double? TotalAvg
        {
            get => GetValue(() => TotalAvg);
            set => SetValue(() => TotalAvg, value);
        }

        /// <summary>
        /// 当前统计区间期现基差的最大值
        /// </summary>
        public double? TotalMax
        {
            get => GetValue(() => TotalMax);
            set => SetValue(() => TotalMax, value);
        }

        /// <summary>
        /// 当前统计区间期现基差的最小值
        /// </summary>
        public double? TotalMin
        {
            get => GetValue(() => TotalMin);
            set => SetValue(() => TotalMin, value);
        }

        /// <summary>
        /// 当前统计区间期现基差的第三四分位数
        /// </summary>
        public double? ThreeFourthsValue
        {
            // With OneFourthsValue it bounds the middle half of the values; for example, Q1 = 2
            // and Q3 = 6 give a spread of 6 - 2 = 4.
            get => GetValue(() => ThreeFourthsValue);
            set => SetValue(() => ThreeFourthsValue, value);
        }

        /// <summary>
        /// 当前统计区间期现基差的第一四分位数
        /// </summary>
        public double? OneFourthsValue
        {
            get => GetValue(() => OneFourthsValue);
            set => SetValue(() => OneFourthsValue, value);
        }

        /// <summary>
        /// Sets nothing, so every statistic starts in whatever state ViewModelBase gives an unset
        /// value until its setter runs.
        /// </summary>
        public FutureSpreadStatisticsDetail()
        {
        }
    }
}
