/*
 * A bindable settings record implementing TBase. It holds the integer choices StockWeightType,
 * TWareHousePeriod, EvaluatePeriod, FactorMethod and Gear, the string Index, and the doubles
 * Exception, TWareHouseRate and UpDownRate. All of these go through the inherited GetValue and
 * SetValue helpers; only ID is a plain auto-property.
 */
using System;
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class SysSettingModel : ViewModelBase,TBase
    {
        /// <summary>
        /// Gear is set to 50 through its setter on every new instance; no other property is
        /// assigned here.
        /// </summary>
        public SysSettingModel()
        {
            Gear = 50;
        }

        /// <summary>
        /// A plain auto-property outside the base-class store, unlike every other property in this
        /// class.
        /// </summary>
        public int ID { get; set; }

        public int StockWeightType
        {
            get
                => GetValue<int>(() => StockWeightType);
            set
                => SetValue<int>(() => StockWeightType, value);
        }

        public int TWareHousePeriod
        {
            get
                => GetValue<int>(() => TWareHousePeriod);
            set
                => SetValue<int>(() => TWareHousePeriod, value);
        }

        public string Index
        {
            get
                => GetValue<string>(() => Index);
            set
                => SetValue<string>(() => Index, value);
        }

        public int EvaluatePeriod
        {
            get
                => GetValue<int>(() => EvaluatePeriod);
            set
                => SetValue<int>(() => EvaluatePeriod, value);
        }

        public int FactorMethod
        {
            get
                => GetValue<int>(() => FactorMethod);
            set
                => SetValue<int>(() => FactorMethod, value);
        }

        public int Gear
        {
            get
                => GetValue<int>(() => Gear);
            set
                => SetValue<int>(() => Gear, value);
        }

        public double Exception
        {
            get
                => GetValue<double>(() => Exception);
            set
                => SetValue<double>(() => Exception, value);
        }

        /// <summary>
        /// The block-bodied setter does only what the expression-bodied setters above do.
        /// </summary>
        public double TWareHouseRate
        {
            get
                => GetValue<double>(() => TWareHouseRate);
            set
            {
                SetValue<double>(() => TWareHouseRate, value);
            }
        }

        public double UpDownRate
        {
            get
                => GetValue<double>(() => UpDownRate);
            set
            {
                SetValue<double>(() => UpDownRate, value);
            }
        }
    }
}
