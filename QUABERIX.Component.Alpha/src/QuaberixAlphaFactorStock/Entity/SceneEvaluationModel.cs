/*
 * Holds one scene's evaluation results as text, ready to be shown in a bound view. Each property
 * stores and reads its value through the ViewModelBase GetValue and SetValue helpers, keyed by a
 * lambda that names the property. The constructor sets every figure to the same formatted zero
 * from NullStr, while ID and the descriptive strings are left for the caller to fill in. Nothing
 * here computes a figure: callers format each result and assign it.
 */
using TORREBEX.WPF.Core;
using static QUABERIX.Component.Alpha.Common.Helper.CommonEx;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity
{
    /// <summary>
    /// Evaluation figures for one scene. Every figure is a string so it can be shown as formatted
    /// text.
    /// </summary>
    public class SceneEvaluationModel : ViewModelBase, TBase
    {
        /// <summary>
        /// Fills every figure with a formatted zero, so an unevaluated scene shows zeros instead of
        /// blank cells.
        /// </summary>
        public SceneEvaluationModel()
        {
            // Key, ModeName and StockPool are not set here and stay null until assigned.
            AllRate = NullStr;
            // The remaining twelve figures get the same NullStr text as AllRate. A new figure
            // property needs its own line here, or it will not start at the formatted zero.
            BaseRate = NullStr;
            OutRate = NullStr;
            WinRate = NullStr;
            ProfitRate = NullStr;
            SharpRate = NullStr;
            InfoRate = NullStr;
            MaxTesting = NullStr;
            SustainedLosses = NullStr;
            SingleSustainedLosses= NullStr;
            YearRate = NullStr;
            MonthRate = NullStr;
            MaxTestPeriod = NullStr;
        }

        /// <summary>
        /// Field initialisers run before the constructor body, so NullStr is already formatted when
        /// the constructor reads it. It is computed once for each instance.
        /// </summary>
        private string NullStr = Common.Helper.CommonEx.DoubleToString(0);

        /// <summary>
        /// ID is the only int on this model, and the constructor does not set it, so it keeps the
        /// base class's unset value until assigned.
        /// </summary>
        public int ID
        {
            // Each getter and setter lambda must name its own property, because that lambda picks
            // the stored slot. A lambda copied from a neighbouring property would read or write
            // the wrong value.
            get
                => GetValue<int>(() => ID);
            set
                => SetValue<int>(() => ID, value);
        }

        public string Key
        {
            get
                => GetValue<string>(() => Key);
            set
                => SetValue<string>(() => Key, value);
        }
        public string ModeName 
        {
            get
                => GetValue<string>(() => ModeName);
            set
                => SetValue<string>(() => ModeName, value);
        }

        public string StockPool
        {
            get
                => GetValue<string>(() => StockPool);
            set
                => SetValue<string>(() => StockPool, value);
        }

        /// <summary>
        /// AllRate and the figures after it hold text that is already formatted. Nothing here
        /// parses or checks it, so any string, including null, is stored as given.
        /// </summary>
        public string AllRate
        {
            get
                => GetValue<string>(() => AllRate);
            set
                => SetValue<string>(() => AllRate, value);
        }

        public string BaseRate
        {
            get
                => GetValue<string>(() => BaseRate);
            set
                => SetValue<string>(() => BaseRate, value);
        }

        public string OutRate
        {
            get
                => GetValue<string>(() => OutRate);
            set
                => SetValue<string>(() => OutRate, value);
        }

        public string WinRate
        {
            get
                => GetValue<string>(() => WinRate);
            set
                => SetValue<string>(() => WinRate, value);
        }

        public string ProfitRate
        {
            get
                => GetValue<string>(() => ProfitRate);
            set
                => SetValue<string>(() => ProfitRate, value);
        }

        public string SharpRate
        {
            get
                => GetValue<string>(() => SharpRate);
            set
                => SetValue<string>(() => SharpRate, value);
        }

        public string InfoRate
        {
            get
                => GetValue<string>(() => InfoRate);
            set
                => SetValue<string>(() => InfoRate, value);
        }

        public string MaxTesting
        {
            get
                => GetValue<string>(() => MaxTesting);
            set
                => SetValue<string>(() => MaxTesting, value);
        }

        public string SustainedLosses
        {
            get
                => GetValue<string>(() => SustainedLosses);
            set
                => SetValue<string>(() => SustainedLosses, value);
        }

        /// <summary>
        /// SingleSustainedLosses is stored apart from SustainedLosses, and neither is derived from
        /// the other, so each must be assigned on its own.
        /// </summary>
        public string SingleSustainedLosses
        {
            get
                => GetValue<string>(() => SingleSustainedLosses);
            set
                => SetValue<string>(() => SingleSustainedLosses, value);
        }

        public string YearRate
        {
            get
                => GetValue<string>(() => YearRate);
            set
                => SetValue<string>(() => YearRate, value);
        }

        public string MonthRate
        {
            get
                => GetValue<string>(() => MonthRate);
            set
                => SetValue<string>(() => MonthRate, value);
        }

        /// <summary>
        /// MaxTestPeriod is a separate figure from MaxTesting, and it is also reset to the
        /// formatted zero in the constructor.
        /// </summary>
        public string MaxTestPeriod
        {
            get
                => GetValue<string>(() => MaxTestPeriod);
            set
                => SetValue<string>(() => MaxTestPeriod, value);
        }
    }
}
