/*
 * Represents one options position as a bindable row. It holds code, name and underlying
 * identifiers, direction and type strings, and nullable decimals for amounts, margin, prices and
 * income. It also holds an exercise price and an exercise date. Each property delegates storage to
 * the base class's GetValue and SetValue with a lambda naming the property. No value is computed
 * or cross-checked, so income figures are not derived from prices and amounts here.
 */
namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class QuantizationTradeOptionPositionData : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// The empty constructor leaves every property at the base class's unset value.
        /// </summary>
        public QuantizationTradeOptionPositionData()
        {

        }

        public string OptionCode
        {
            get { return GetValue(() => OptionCode); }
            set { SetValue(() => OptionCode, value); }
        }
        public string OptionName
        {
            get { return GetValue(() => OptionName); }
            set { SetValue(() => OptionName, value); }
        }
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }
        /// <summary>
        /// Direction and type are free strings; this class does not restrict them to any set of
        /// values.
        /// </summary>
        public string OptionPositionDirection
        {
            get { return GetValue(() => OptionPositionDirection); }
            set { SetValue(() => OptionPositionDirection, value); }
        }
        public string OptionType
        {
            get { return GetValue(() => OptionType); }
            set { SetValue(() => OptionType, value); }
        }
        /// <summary>
        /// Amounts, margin, prices and income are nullable, so a field that was never supplied can
        /// remain null rather than zero.
        /// </summary>
        public decimal? OptionEnableAmount
        {
            get { return GetValue(() => OptionEnableAmount); }
            set { SetValue(() => OptionEnableAmount, value); }
        }
        public decimal? OptionHoldMargin
        {
            get { return GetValue(() => OptionHoldMargin); }
            set { SetValue(() => OptionHoldMargin, value); }
        }
        public decimal? OptionAveragePrice
        {
            get { return GetValue(() => OptionAveragePrice); }
            set { SetValue(() => OptionAveragePrice, value); }
        }
        public decimal? OptionCurrentAmount
        {
            get { return GetValue(() => OptionCurrentAmount); }
            set { SetValue(() => OptionCurrentAmount, value); }
        }
        /// <summary>
        /// IncomeBalance and ExerciseIncome are stored as given. Neither is recalculated from
        /// OptionLastPrice, OptionAveragePrice or ExercisePrice.
        /// </summary>
        public decimal? IncomeBalance
        {
            get { return GetValue(() => IncomeBalance); }
            set { SetValue(() => IncomeBalance, value); }
        }
        public decimal? ExerciseIncome
        {
            get { return GetValue(() => ExerciseIncome); }
            set { SetValue(() => ExerciseIncome, value); }
        }
        public decimal? OptionLastPrice
        {
            get { return GetValue(() => OptionLastPrice); }
            set { SetValue(() => OptionLastPrice, value); }
        }
        public decimal? ExercisePrice
        {
            get { return GetValue(() => ExercisePrice); }
            set { SetValue(() => ExercisePrice, value); }
        }
        /// <summary>
        /// ExerciseDate is a string while ExercisePrice is a decimal. Date comparisons need
        /// parsing, and no format is enforced.
        /// </summary>
        public string ExerciseDate
        {
            get { return GetValue(() => ExerciseDate); }
            set { SetValue(() => ExerciseDate, value); }
        }
        public string OptionExchange
        {
            get { return GetValue(() => OptionExchange); }
            set { SetValue(() => OptionExchange, value); }
        }
    }
}
