/*
 * Holds the intraday stock-screening criteria as bindable properties, each read and written
 * through the base class's GetValue/SetValue with a lambda naming that same property. Most
 * criteria come as a group: a bool switch, a LogicalType choosing the comparison direction, and a
 * decimal threshold, plus an int count where the criterion spans N units. The class only stores
 * settings and nothing in it reads the switches, so a threshold keeps its value while its switch
 * is off. The amount-based groups break this pattern, as noted at each group.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 时间 选股 分时条件集合
    /// </summary>
    public class TimeMomentumSelectInfo : BindableBase
    {
        #region 分时选股条件参数

        /// <summary>
        /// 总市值
        /// </summary>
        public bool IsMarketValueEnable
        {
            // Each accessor pair must name its own property inside the lambda; a pair copied to a
            // new property without editing the lambda would read and write the original property's
            // value instead.
            get { return GetValue(() => IsMarketValueEnable); }
            set { SetValue(() => IsMarketValueEnable, value); }
        }
        /// <summary>
        /// 起始 总市值
        /// </summary>
        public decimal MarketValueLow
        {
            // MarketValueLow and MarketValueHigh form a range, but nothing here checks that the
            // low bound is below the high bound.
            get { return GetValue(() => MarketValueLow); }
            set { SetValue(() => MarketValueLow, value); }
        }
        /// <summary>
        /// 结束 总市值
        /// </summary>
        public decimal MarketValueHigh
        {
            get { return GetValue(() => MarketValueHigh); }
            set { SetValue(() => MarketValueHigh, value); }
        }
        /// <summary>
        /// 有无 N日振幅
        /// </summary>
        public bool IsNAmplitudeEnable
        {
            // This switch gates NAmplitudeDays, NAmplitude and NAmplitudeLogical together. The day
            // count is a plain int with no bound, so zero or negative values are stored as given.
            get { return GetValue(() => IsNAmplitudeEnable); }
            set { SetValue(() => IsNAmplitudeEnable, value); }
        }
        /// <summary>
        /// N日选择
        /// </summary>
        public int NAmplitudeDays
        {
            get { return GetValue(() => NAmplitudeDays); }
            set { SetValue(() => NAmplitudeDays, value); }
        }
        /// <summary>
        /// N日振幅
        /// </summary>
        public decimal NAmplitude
        {
            get { return GetValue(() => NAmplitude); }
            set { SetValue(() => NAmplitude, value); }
        }
        /// <summary>
        /// N日 小于 或者大于等
        /// </summary>
        public LogicalType NAmplitudeLogical
        {
            get { return GetValue(() => NAmplitudeLogical); }
            set { SetValue(() => NAmplitudeLogical, value); }
        }

        /// <summary>
        /// 有无当日开盘
        /// </summary>
        public bool IsPreAmplitudeEnable
        {
            // The day's-open group has a switch, a direction and a threshold but no day count, so
            // it tests a single value rather than a span of days.
            get { return GetValue(() => IsPreAmplitudeEnable); }
            set { SetValue(() => IsPreAmplitudeEnable, value); }
        }
        /// <summary>
        /// 当日开盘 小于 或者大于等于
        /// </summary>
        public LogicalType PreAmplitudeLogical
        {
            get { return GetValue(() => PreAmplitudeLogical); }
            set { SetValue(() => PreAmplitudeLogical, value); }
        }
        /// <summary>
        /// 当日开盘
        /// </summary>
        public decimal PreAmplitude
        {
            get { return GetValue(() => PreAmplitude); }
            set { SetValue(() => PreAmplitude, value); }
        }


        /// <summary>
        /// 有无 上一注单位开盘 或者收盘
        /// </summary>
        public bool IsBeforeAmplitudeEnable
        {
            // The Before* properties mirror the Pre* ones for the previous unit. Each has its own
            // switch, direction and threshold, so the current-day test and the previous-unit test
            // are set independently and can use opposite directions.
            get { return GetValue(() => IsBeforeAmplitudeEnable); }
            set { SetValue(() => IsBeforeAmplitudeEnable, value); }
        }
        /// <summary>
        /// 上一注单位开盘 或者收盘 小于 或者大于等于
        /// </summary>
        public LogicalType BeforeAmplitudeLogical
        {
            get { return GetValue(() => BeforeAmplitudeLogical); }
            set { SetValue(() => BeforeAmplitudeLogical, value); }
        }
        /// <summary>
        /// 上一注单位开盘 或者收盘
        /// </summary>
        public decimal BeforeAmplitude
        {
            get { return GetValue(() => BeforeAmplitude); }
            set { SetValue(() => BeforeAmplitude, value); }
        }


        /// <summary>
        /// 当日涨幅(%)
        /// </summary>
        public bool IsPreChangePctEnable
        {
            // The change-percentage groups hold their thresholds as decimals in the percent unit
            // named in their comments. No range is enforced, so negative values are accepted as
            // thresholds for falls.
            get { return GetValue(() => IsPreChangePctEnable); }
            set { SetValue(() => IsPreChangePctEnable, value); }
        }
        /// <summary>
        /// 今日涨幅(%) 小于 或者大于等于
        /// </summary>
        public LogicalType PreChangePctLogical
        {
            get { return GetValue(() => PreChangePctLogical); }
            set { SetValue(() => PreChangePctLogical, value); }
        }
        /// <summary>
        /// 当日涨幅(%)
        /// </summary>
        public decimal PreChangePct
        {
            get { return GetValue(() => PreChangePct); }
            set { SetValue(() => PreChangePct, value); }
        }


        /// <summary>
        /// 上一注单位涨幅(%)
        /// </summary>
        public bool IsBeforeChangePctEnable
        {
            get { return GetValue(() => IsBeforeChangePctEnable); }
            set { SetValue(() => IsBeforeChangePctEnable, value); }
        }
        /// <summary>
        /// 上一注单位涨幅(%) 小于 或者大于等于
        /// </summary>
        public LogicalType BeforeChangePctLogical
        {
            get { return GetValue(() => BeforeChangePctLogical); }
            set { SetValue(() => BeforeChangePctLogical, value); }
        }
        /// <summary>
        /// 上一注单位涨幅(%)
        /// </summary>
        public decimal BeforeChangePct
        {
            get { return GetValue(() => BeforeChangePct); }
            set { SetValue(() => BeforeChangePct, value); }
        }

        /// <summary>
        /// 有无 N日涨跌幅(%)
        /// </summary>
        public bool IsNChangePctEnable
        {
            // Same shape as the N-day amplitude group, but with its own day count, so amplitude
            // and change can be screened over different spans.
            get { return GetValue(() => IsNChangePctEnable); }
            set { SetValue(() => IsNChangePctEnable, value); }
        }
        /// <summary>
        /// N日选择
        /// </summary>
        public int NChangePctDays
        {
            get { return GetValue(() => NChangePctDays); }
            set { SetValue(() => NChangePctDays, value); }
        }
        /// <summary>
        /// N日涨跌幅(%)
        /// </summary>
        public decimal NChangePct
        {
            get { return GetValue(() => NChangePct); }
            set { SetValue(() => NChangePct, value); }
        }
        /// <summary>
        /// N日 小于 或者大于等
        /// </summary>
        public LogicalType NChangePctLogical
        {
            get { return GetValue(() => NChangePctLogical); }
            set { SetValue(() => NChangePctLogical, value); }
        }

        /// <summary>
        /// 当日成交金额
        /// </summary>
        public bool IsPreChangeAmount
        {
            // The amount criteria differ from the groups above: IsPreChangeAmount and
            // IsBeforeChangeAmount lack the Enable suffix and pair with a SizeType value instead
            // of a LogicalType direction and a decimal threshold.
            get { return GetValue(() => IsPreChangeAmount); }
            set { SetValue(() => IsPreChangeAmount, value); }
        }
        /// <summary>
        /// 当日成交金额
        /// </summary>
        public SizeType PreChangeAmount
        {
            get { return GetValue(() => PreChangeAmount); }
            set { SetValue(() => PreChangeAmount, value); }
        }

        /// <summary>
        /// 上一单位成交金额
        /// </summary>
        public bool IsBeforeChangeAmount
        {
            get { return GetValue(() => IsBeforeChangeAmount); }
            set { SetValue(() => IsBeforeChangeAmount, value); }
        }
        /// <summary>
        /// 上一单位成交金额
        /// </summary>
        public SizeType BeforeChangeAmount
        {
            get { return GetValue(() => BeforeChangeAmount); }
            set { SetValue(() => BeforeChangeAmount, value); }
        }



        /// <summary>
        /// 开启 成交金额 对比上一单位
        /// </summary>
        public bool IsComparePBAmountEnable
        {
            // This comparison has only a switch and a direction; there is no numeric threshold
            // property, as it sets one amount against the other.
            get { return GetValue(() => IsComparePBAmountEnable); }
            set { SetValue(() => IsComparePBAmountEnable, value); }
        }
        /// <summary>
        /// 成交金额 对比上一单位 小于 或者大于等于
        /// </summary>
        public LogicalType ComparePBAmountLogical
        {
            get { return GetValue(() => ComparePBAmountLogical); }
            set { SetValue(() => ComparePBAmountLogical, value); }
        }

        /// <summary>
        /// 开启 N 分钟 成交额>
        /// </summary>
        public bool IsNAmountMoreEnable
        {
            // Per their comments, NAmountMoreDays holds a minute count and NAmountMoreXDays an
            // amount in units of ten thousand, even though both names end in Days. Both are ints,
            // so fractional amounts cannot be stored.
            get { return GetValue(() => IsNAmountMoreEnable); }
            set { SetValue(() => IsNAmountMoreEnable, value); }
        }
        /// <summary>
        /// 开启 N 分钟 成交额> 分钟 mm
        /// </summary>
        public int NAmountMoreDays
        {
            get { return GetValue(() => NAmountMoreDays); }
            set { SetValue(() => NAmountMoreDays, value); }
        }
        /// <summary>
        /// 开启 N 分钟 成交额>金额 万
        /// </summary>
        public int NAmountMoreXDays
        {
            get { return GetValue(() => NAmountMoreXDays); }
            set { SetValue(() => NAmountMoreXDays, value); }
        }
        /// <summary>
        /// 开启 N 分钟 成交额<金额
        /// </summary>
        public bool IsNAmountlessEnable
        {
            // The less-than group mirrors the greater-than group with its own switch, minute count
            // and amount. Nothing here stops both groups being enabled at once, so a lower and an
            // upper bound can be set together.
            get { return GetValue(() => IsNAmountlessEnable); }
            set { SetValue(() => IsNAmountlessEnable, value); }
        }
        /// <summary>
        /// 开启 N 分钟 成交额<金额 mm
        /// </summary>
        public int NAmountlessDays
        {
            get { return GetValue(() => NAmountlessDays); }
            set { SetValue(() => NAmountlessDays, value); }
        }
        /// <summary>
        /// 开启 N 分钟 成交额<金额 万
        /// </summary>
        public int NAmountlessXDays
        {
            get { return GetValue(() => NAmountlessXDays); }
            set { SetValue(() => NAmountlessXDays, value); }
        }


        #endregion 分时选股条件参数
    }
}
