/*
 * Holds one futures position row as a bindable object. Every property reads and writes through the
 * base class's GetValue and SetValue, passing a lambda that names that property, so the class
 * declares no backing fields of its own. Nothing here computes or checks any figure. Amounts,
 * margin, income and prices are stored exactly as given and are not kept consistent with one
 * another, so the code that fills an instance decides every value.
 */
namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class QuantizationTradeFuturePositionData : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// The constructor sets nothing, so each property starts from whatever the base class
        /// returns for a value that has never been set.
        /// </summary>
        public QuantizationTradeFuturePositionData()
        {

        }
        public string FutureCode
        {
            get { return GetValue(() => FutureCode); }
            set { SetValue(() => FutureCode, value); }
        }
        public string PositionDirection
        {
            get { return GetValue(() => PositionDirection); }
            set { SetValue(() => PositionDirection, value); }
        }
        /// <summary>
        /// The figures from here on are nullable decimals, so a value that was never supplied can
        /// stay null instead of reading as zero, and readers must allow for null.
        /// </summary>
        public decimal? BeginAmount
        {
            get { return GetValue(() => BeginAmount); }
            set { SetValue(() => BeginAmount, value); }
        }
        public decimal? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        public decimal? HoldMargin
        {
            get { return GetValue(() => HoldMargin); }
            set { SetValue(() => HoldMargin, value); }
        }
        public decimal? AveragePrice
        {
            get { return GetValue(() => AveragePrice); }
            set { SetValue(() => AveragePrice, value); }
        }
        /// <summary>
        /// RealCurrentAmount and OldCurrentAmount are separate stored values; neither is derived
        /// from the other or from BeginAmount.
        /// </summary>
        public decimal? RealCurrentAmount
        {
            get { return GetValue(() => RealCurrentAmount); }
            set { SetValue(() => RealCurrentAmount, value); }
        }
        public decimal? OldCurrentAmount
        {
            get { return GetValue(() => OldCurrentAmount); }
            set { SetValue(() => OldCurrentAmount, value); }
        }
        public decimal? HoldIncomeFloat
        {
            get { return GetValue(() => HoldIncomeFloat); }
            set { SetValue(() => HoldIncomeFloat, value); }
        }
        public decimal? HoldIncome
        {
            get { return GetValue(() => HoldIncome); }
            set { SetValue(() => HoldIncome, value); }
        }
        public decimal? FutuLastPrice
        {
            get { return GetValue(() => FutuLastPrice); }
            set { SetValue(() => FutuLastPrice, value); }
        }
        /// <summary>
        /// Exchange is a free string with no check against any list of allowed values.
        /// </summary>
        public string Exchange
        {
            get { return GetValue(() => Exchange); }
            set { SetValue(() => Exchange, value); }
        }
    }
}
