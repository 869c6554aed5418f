/*
 * Describes one stock row of a back-test setup. It pairs the model, factor weight, rate type, pool
 * and stock identity, amount and holding period with the back-test result for that row. Every
 * property except StockPoolID and BackTestResult is read and written through the inherited
 * GetValue and SetValue helpers, keyed by a lambda that names the property. Those two are plain
 * auto-properties that bypass that store. Values that look numeric, such as Amount and SiloPeriod,
 * are kept as strings, so any parsing is left to whoever reads them.
 */
using TORREBEX.WPF.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    public class BackTestStockModel : ViewModelBase
    {
        public string ID
        {
            get
                => GetValue<string>(() => ID);
            set
                => SetValue<string>(() => ID, value);
        }

        public string ModelType
        {
            get
                => GetValue<string>(() => ModelType);
            set
                => SetValue<string>(()=>ModelType,value);
        }

        public string ModelName
        {
            get
                => GetValue<string>(() => ModelName);
            set
                => SetValue<string>(() => ModelName, value);
        }

        public string FactorWeight
        {
            get
                => GetValue<string>(() => FactorWeight);
            set
                => SetValue<string>(() => FactorWeight, value);
        }

        public string RateType
        {
            get
                => GetValue<string>(() => RateType);
            set
                => SetValue<string>(() => RateType, value);
        }

        /// <summary>
        /// Unlike its neighbour StockPool, this is a plain auto-property. Setting it does not pass
        /// through SetValue, so it takes no part in whatever the base class does on a set.
        /// </summary>
        public string StockPoolID { get; set; }

        public string StockPool
        {
            get
                => GetValue<string>(() => StockPool);
            set
                => SetValue<string>(() => StockPool, value);
        }

        public string StockName
        {
            get
                => GetValue<string>(() => StockName);
            set
                => SetValue<string>(() => StockName, value);
        }

        public string StockCode
        {
            get
                => GetValue<string>(() => StockCode);
            set
                => SetValue<string>(() => StockCode, value);
        }

        public string Amount
        {
            get
                => GetValue<string>(() => Amount);
            set
                => SetValue<string>(() => Amount, value);
        }

        public string SiloPeriod
        {
            get
                => GetValue<string>(() => SiloPeriod);
            set
                => SetValue<string>(() => SiloPeriod, value);
        }

        /// <summary>
        /// Also a plain auto-property. It holds the result object by reference and stays null until
        /// a caller assigns it.
        /// </summary>
        public BackTestResult BackTestResult { get; set; }
    }

}
