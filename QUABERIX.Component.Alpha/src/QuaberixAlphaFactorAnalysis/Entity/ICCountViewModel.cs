/*
 * Holds one row of IC statistics keyed by a date string. The row has IC mean and IR, rank IC mean
 * and IR, mean and absolute mean of the value, and a significant ratio, all as floats. Every
 * property goes through the base class value store so that bound views see updates.
 */
using System;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class ICCountViewModel : ViewModelBase
    {
        /// <summary>
        /// This string property is named DateTime, so within this class the bare name DateTime
        /// means the property and not System.DateTime; a System.DateTime would need the full name
        /// here.
        /// </summary>
        public string DateTime
        {
            get { return GetValue(() => DateTime); }
            set { SetValue(() => DateTime, value); }
        }
        /// <summary>
        /// Float precision, unlike the double fields in RateCombineModel and TestResultModel;
        /// values copied between them lose precision in that direction.
        /// </summary>
        public float ICMean
        {
            get { return GetValue(() => ICMean); }
            set { SetValue(() => ICMean, value); }
        }
        public float ICIR
        {
            get { return GetValue(() => ICIR); }
            set { SetValue(() => ICIR, value); }
        }
        public float RankICMean
        {
            get { return GetValue(() => RankICMean); }
            set { SetValue(() => RankICMean, value); }
        }
        public float RankICIR
        {
            get { return GetValue(() => RankICIR); }
            set { SetValue(() => RankICIR, value); }
        }
        public float ValueMean
        {
            get { return GetValue(() => ValueMean); }
            set { SetValue(() => ValueMean, value); }
        }
        public float ValueMeanAbs
        {
            get { return GetValue(() => ValueMeanAbs); }
            set { SetValue(() => ValueMeanAbs, value); }
        }
        public float SignificantRatio
        {
            get { return GetValue(() => SignificantRatio); }
            set { SetValue(() => SignificantRatio, value); }
        }
    }
}
