/*
 * Holds one row of combined return statistics keyed by a date string: annual rate, benefit ratio,
 * annual volatility, IR, t-value and mark rate. All are doubles stored through the base class
 * value store so that bound views update.
 */
using System;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class RateCombineModel: ViewModelBase
    {
        /// <summary>
        /// Like the other row models, this string property hides System.DateTime inside the class,
        /// and System is imported but never needed by it.
        /// </summary>
        public string DateTime
        {
            get { return GetValue(() => DateTime); }
            set { SetValue(() => DateTime, value); }
        }

        /// <summary>
        /// Double precision, so values taken from the float IC rows widen without loss.
        /// </summary>
        public double RateYear
        {
            get { return GetValue(() => RateYear); }
            set { SetValue(() => RateYear, value); }
        }
        public double BenefitRatio
        {
            get { return GetValue(() => BenefitRatio); }
            set { SetValue(() => BenefitRatio, value); }
        }
        public double VolatYear
        {
            get { return GetValue(() => VolatYear); }
            set { SetValue(() => VolatYear, value); }
        }
        public double IR
        {
            get { return GetValue(() => IR); }
            set { SetValue(() => IR, value); }
        }
        public double TValue
        {
            get { return GetValue(() => TValue); }
            set { SetValue(() => TValue, value); }
        }
        public double MarkRate
        {
            get { return GetValue(() => MarkRate); }
            set { SetValue(() => MarkRate, value); }
        }
    }
}
