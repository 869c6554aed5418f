/*
 * Holds one instrument's recent daily and weekly K-line prices, volume and state flags as bindable
 * properties. Each value is read and written through the inherited GetValue/SetValue pair, keyed
 * by the property the lambda names. Only LastWeekKLinePriceLowest is computed, and it is derived
 * from two of the stored lows.
 */
using QUABERIX.Common.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// Plain data holder with no methods; whatever fills it must set both weekly lows before
    /// LastWeekKLinePriceLowest is meaningful.
    /// </summary>
    public class WeekKLineMonitorInfo : BindableBase
    {

        /// <summary>
        /// 产品组合
        /// </summary>
        public QuoteCode QuoteCode
        {
            // The lambda passed to GetValue and SetValue only identifies this property to the base
            // class; invoking it would call this same getter again, so it cannot be used to read
            // the value.
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 交易所
        /// </summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        /// <summary>
        /// 上周k线收盘最新价条件阀值
        /// </summary>
        public bool LastPriceConditionFlag
        {
            // A stored flag with no logic here; nothing in this class sets it from
            // LastWeekKLineClosePrice or any other price.
            get { return GetValue(() => LastPriceConditionFlag); }
            set { SetValue(() => LastPriceConditionFlag, value); }
        }
        /// <summary>
        /// 上个交易日k线最高价
        /// </summary>
        public decimal LastDayKLineHighPrice
        {
            get { return GetValue(() => LastDayKLineHighPrice); }
            set { SetValue(() => LastDayKLineHighPrice, value); }
        }
        /// <summary>
        /// 上个交易日k线最低价
        /// </summary>
        public decimal LastDayKLineLowPrice
        {
            get { return GetValue(() => LastDayKLineLowPrice); }
            set { SetValue(() => LastDayKLineLowPrice, value); }
        }


        /// <summary>
        /// 上周k线最高价
        /// </summary>
        public decimal LastDaysKLineHighPrice
        {
            // Kept apart from LastDaysHighPrice and LastWeekKLineHighPrice; this class never
            // copies or compares these three highs.
            get { return GetValue(() => LastDaysKLineHighPrice); }
            set { SetValue(() => LastDaysKLineHighPrice, value); }
        }

        /// <summary>
        /// 一周内的最高价
        /// </summary>
        public decimal LastDaysHighPrice
        {
            get { return GetValue(() => LastDaysHighPrice); }
            set { SetValue(() => LastDaysHighPrice, value); }
        }

        /// <summary>
        /// 上一个周K线最高价
        /// </summary>
        public decimal LastWeekKLineHighPrice
        {
            get { return GetValue(() => LastWeekKLineHighPrice); }
            set { SetValue(() => LastWeekKLineHighPrice, value); }
        }

        /// <summary>
        /// 上一周k线最低价
        /// </summary>
        public decimal LastWeekKLineLowPrice
        {
            get { return GetValue(() => LastWeekKLineLowPrice); }
            set { SetValue(() => LastWeekKLineLowPrice, value); }
        }

        /// <summary>
        /// 上周k线收盘价
        /// </summary>
        public decimal LastWeekKLineClosePrice
        {
            get { return GetValue(() => LastWeekKLineClosePrice); }
            set { SetValue(() => LastWeekKLineClosePrice, value); }
        }

        /// <summary>
        /// 上周k线的上涨百分比
        /// </summary>
        public double LastWeekKLineUpPercent
        {
            // Stored as double while every price is decimal, so mixing it with prices needs an
            // explicit conversion.
            get { return GetValue(() => LastWeekKLineUpPercent); }
            set { SetValue(() => LastWeekKLineUpPercent, value); }
        }

        /// <summary>
        /// 上周k线的成交量
        /// </summary>
        public decimal LastWeekKLineBusinessVolumn
        {
            get { return GetValue(() => LastWeekKLineBusinessVolumn); }
            set { SetValue(() => LastWeekKLineBusinessVolumn, value); }
        }

        /// <summary>
        /// 上上周k线最低价
        /// </summary>
        public decimal PreviousWeekKLineLowPrice
        {
            get { return GetValue(() => PreviousWeekKLineLowPrice); }
            set { SetValue(() => PreviousWeekKLineLowPrice, value); }
        }

        /// <summary>
        /// 上周k线最低价是否是近n周以来的最低价
        /// </summary>
        public bool LastWeekKLinePriceLowest
        {
            // Compares only last week's low with the week before, using strict less-than: 9.80
            // against 10.20 gives true, while 10.00 against 10.00 gives false.
            get { return LastWeekKLineLowPrice < PreviousWeekKLineLowPrice; }
        }
        public bool OpenFlag
        {
            get { return GetValue(() => OpenFlag); }
            set { SetValue(() => OpenFlag, value); }
        }
        public bool CloseFlag
        {
            get { return GetValue(() => CloseFlag); }
            set { SetValue(() => CloseFlag, value); }
        }
        /// <summary>
        /// Any int is accepted; this class applies no range check to the value.
        /// </summary>
        public int Status
        {
            get { return GetValue(() => Status); }
            set { SetValue(() => Status, value); }
        }
    }
}
