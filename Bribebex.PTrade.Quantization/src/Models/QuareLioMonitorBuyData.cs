/*
 * A bindable record with no logic that holds stock identity, optional trigger and order settings,
 * and status text. Each value is kept in the inherited store through GetValue and SetValue calls
 * that identify the property by lambda.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 监控买入
    /// </summary>
    public class QuareLioMonitorBuyData : BindableBase
    {
        public QuareLioMonitorBuyData()
        {
        }

        /// <summary>
        /// IsChecked is a plain flag stored beside the data, and nothing in this type acts on it.
        /// </summary>
        public bool IsChecked
        { 
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        public string Id
        {
            get { return GetValue(() => Id); }
            set { SetValue(() => Id, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        /// <summary>
        /// The numeric settings are nullable, so null marks a value that was not given, distinct
        /// from zero; readers must handle null before doing arithmetic.
        /// </summary>
        public double? TriPriceGap
        {
            get { return GetValue(() => TriPriceGap); }
            set { SetValue(() => TriPriceGap, value); }
        }

        /// <summary>
        /// OverflowPrice is int? while the neighbouring gap and balance are double?, so it cannot
        /// store a fractional value.
        /// </summary>
        public int? OverflowPrice
        {
            get { return GetValue(() => OverflowPrice); }
            set { SetValue(() => OverflowPrice, value); }
        }

        public double? OrderBalance
        {
            get { return GetValue(() => OrderBalance); }
            set { SetValue(() => OrderBalance, value); }
        }

        public string LevelType
        {
            get { return GetValue(() => LevelType); }
            set { SetValue(() => LevelType, value); }
        }

        public string OrderStatus
        {
            get { return GetValue(() => OrderStatus); }
            set { SetValue(() => OrderStatus, value); }
        }

        /// <summary>
        /// CreateTime is text rather than a date, so sorting or comparing rows by it compares
        /// characters unless the text is parsed first.
        /// </summary>
        public string CreateTime
        {
            get { return GetValue(() => CreateTime); }
            set { SetValue(() => CreateTime, value); }
        }
    }
}
