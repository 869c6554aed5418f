/*
 * Represents one options order as a bindable row. Two booleans carry per-row flags, strings carry
 * identifiers, the order time, status and side fields, and nullable decimals carry price, amount
 * and balance figures. Each property stores its value through the base class's GetValue and
 * SetValue, using a lambda that names the property. No property is derived from another, and no
 * value is validated. The code that fills the row is responsible for keeping the figures and flags
 * coherent.
 */
namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class QuantizationTradeOptionEntrustData : Bribebex.WPF.Core.BindableBase
    {
        /// <summary>
        /// Nothing is initialised here, so every property keeps the base class's value for an unset
        /// property until a caller assigns it.
        /// </summary>
        public QuantizationTradeOptionEntrustData()
        {

        }
        /// <summary>
        /// OptionIsChecked and OptionIsCanWithDraw are plain bools and cannot hold null. The class
        /// never sets either one itself.
        /// </summary>
        public bool OptionIsChecked
        {
            get { return GetValue(() => OptionIsChecked); }
            set { SetValue(() => OptionIsChecked, value); }
        }
        public bool OptionIsCanWithDraw
        {
            get { return GetValue(() => OptionIsCanWithDraw); }
            set { SetValue(() => OptionIsCanWithDraw, value); }
        }
        public string OptionEntrustNo
        {
            get { return GetValue(() => OptionEntrustNo); }
            set { SetValue(() => OptionEntrustNo, value); }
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
        /// The order time is kept as a string, not a DateTime. Sorting or comparing rows by time
        /// therefore needs parsing first, and no format is enforced here.
        /// </summary>
        public string OptionEntrustTime
        {
            get { return GetValue(() => OptionEntrustTime); }
            set { SetValue(() => OptionEntrustTime, value); }
        }
        /// <summary>
        /// Status, side, direction, property and flag fields are free strings. Any fixed set of
        /// allowed values is kept only by the code that writes them.
        /// </summary>
        public string OptionEntrustStatus
        {
            get { return GetValue(() => OptionEntrustStatus); }
            set { SetValue(() => OptionEntrustStatus, value); }
        }
        public string OptionEntrustBS
        {
            get { return GetValue(() => OptionEntrustBS); }
            set { SetValue(() => OptionEntrustBS, value); }
        }
        public string OptionDirection
        {
            get { return GetValue(() => OptionDirection); }
            set { SetValue(() => OptionDirection, value); }
        }
        public string EntrustProp
        {
            get { return GetValue(() => EntrustProp); }
            set { SetValue(() => EntrustProp, value); }
        }
        public string CoveredFlag
        {
            get { return GetValue(() => CoveredFlag); }
            set { SetValue(() => CoveredFlag, value); }
        }
        /// <summary>
        /// The price, amount and balance figures are nullable, so a missing value stays
        /// distinguishable from zero.
        /// </summary>
        public decimal? OptionEntrustPrice
        {
            get { return GetValue(() => OptionEntrustPrice); }
            set { SetValue(() => OptionEntrustPrice, value); }
        }
        public decimal? OptionEntrustAmount
        {
            get { return GetValue(() => OptionEntrustAmount); }
            set { SetValue(() => OptionEntrustAmount, value); }
        }
        public decimal? OptionBusinessBalance
        {
            get { return GetValue(() => OptionBusinessBalance); }
            set { SetValue(() => OptionBusinessBalance, value); }
        }
        public decimal? OptionBusinessAmount
        {
            get { return GetValue(() => OptionBusinessAmount); }
            set { SetValue(() => OptionBusinessAmount, value); }
        }
        public string OptionExchange
        {
            get { return GetValue(() => OptionExchange); }
            set { SetValue(() => OptionExchange, value); }
        }
        /// <summary>
        /// OptionWithDrawAmount is stored like the other amounts, with no link to
        /// OptionEntrustAmount or OptionBusinessAmount. Any arithmetic between them happens in the
        /// code that sets them.
        /// </summary>
        public decimal? OptionWithDrawAmount
        {
            get { return GetValue(() => OptionWithDrawAmount); }
            set { SetValue(() => OptionWithDrawAmount, value); }
        }
    }
}
