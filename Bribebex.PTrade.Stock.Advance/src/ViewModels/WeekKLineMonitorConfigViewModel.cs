/*
 * A settings view model for a weekly K-line monitor. It exposes each setting of a
 * WeekKLineMonitorParameter as a bindable property: board flags, K-line counts, percentage
 * thresholds and order amounts. SetParameterValue copies a stored parameter into these properties.
 * On the way in, most fractional rates are multiplied by 100 so they show as percentages, and
 * MaxEntrustBalance is divided by 10000. IsValid first requires at least one board to be enabled,
 * then reverses those scalings in place before deferring to the base check. The list of scaled
 * properties in the two methods must stay mirrored, or a value will come back 100 or 10000 times
 * off.
 */
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 周K线监控配置ViewModel
    /// </summary>
    public class WeekKLineMonitorConfigViewModel : ConfigDialog
    {
        /// <summary>
        /// Only forwards the parameter and the read-only flag to ConfigDialog. The properties are
        /// filled through the SetParameterValue override, not here.
        /// </summary>
        public WeekKLineMonitorConfigViewModel(IToolParameter parameter, bool isReadOnly) : base(parameter, isReadOnly)
        {
        }

        /// <summary>
        /// 主板
        /// </summary>
        public bool EnableMain
        {
            // EnableMain, EnableSMSE, EnableGEM and EnableKSH are tested together by IsValid. If
            // all four are false, it warns and returns false without converting any value.
            get { return GetValue(() => EnableMain); }
            set { SetValue(() => EnableMain, value); }
        }

        /// <summary>
        /// 中小板
        /// </summary>
        public bool EnableSMSE
        {
            get { return GetValue(() => EnableSMSE); }
            set { SetValue(() => EnableSMSE, value); }
        }

        /// <summary>
        /// 创业板
        /// </summary>
        public bool EnableGEM
        {
            get { return GetValue(() => EnableGEM); }
            set { SetValue(() => EnableGEM, value); }
        }

        /// <summary>
        /// 科创板
        /// </summary>
        public bool EnableKSH
        {
            get { return GetValue(() => EnableKSH); }
            set { SetValue(() => EnableKSH, value); }
        }

        /// <summary>
        /// 1-4月内阳线数量（根）
        /// </summary>
        public int MaleKLineCount
        {
            // Count properties such as this one are ints and cross SetParameterValue and IsValid
            // unchanged, so the user edits them in the same units that are stored.
            get { return GetValue(() => MaleKLineCount); }
            set { SetValue(() => MaleKLineCount, value); }
        }

        /// <summary>
        /// 1-4月内阳线数量最大值（根）
        /// </summary>
        public int MaleKLineMaxCount
        {
            // Copied as-is in both directions. Nothing here checks that it is at least
            // MaleKLineCount.
            get { return GetValue(() => MaleKLineMaxCount); }
            set { SetValue(() => MaleKLineMaxCount, value); }
        }

        /// <summary>阳线的平均上涨幅度    </summary>
        public double MaleKLinesUpPercent
        {
            // Shown as a percentage. A stored 0.03 becomes 3 in SetParameterValue, and IsValid
            // divides by 100 to turn 3 back into 0.03.
            get { return GetValue(() => MaleKLinesUpPercent); }
            set { SetValue(() => MaleKLinesUpPercent, value); }
        }

        /// <summary>
        /// 周线单周涨幅内（根）
        /// </summary>
        public int SingleKLineCount
        {
            get { return GetValue(() => SingleKLineCount); }
            set { SetValue(() => SingleKLineCount, value); }
        }

        /// <summary>单周平均上涨幅度</summary>
        public double SingleUpPercent
        {
            // Scaled by 100 on load and divided by 100 in IsValid, the same as
            // MaleKLinesUpPercent.
            get { return GetValue(() => SingleUpPercent); }
            set { SetValue(() => SingleUpPercent, value); }
        }

        /// <summary>
        /// 日线1-4月内阳线数量最大值（根）
        /// </summary>
        public int DayMaleKLineMaxCount
        {
            get { return GetValue(() => DayMaleKLineMaxCount); }
            set { SetValue(() => DayMaleKLineMaxCount, value); }
        }

        /// <summary>
        /// 日线单日内涨幅（根）
        /// </summary>
        public int DaySingleCount
        {
            get { return GetValue(() => DaySingleCount); }
            set { SetValue(() => DaySingleCount, value); }
        }

        /// <summary>日线单日平均上涨幅度=单周平均上涨幅度/5</summary>
        public double DaySingleUpPercent
        {
            // Held as its own value. Nothing in this class derives it from SingleUpPercent; it is
            // only scaled by 100 on load and back in IsValid.
            get { return GetValue(() => DaySingleUpPercent); }
            set { SetValue(() => DaySingleUpPercent, value); }
        }


        /// <summary>
        /// 创业板日线单日内涨幅（根）
        /// </summary>
        public int GEMDaySingleCount
        {
            get { return GetValue(() => GEMDaySingleCount); }
            set { SetValue(() => GEMDaySingleCount, value); }
        }

        /// <summary>
        /// 创业板日线单日平均上涨幅度=单周平均上涨幅度/5
        /// </summary>
        public double GEMDaySingleUpPercent
        {
            // The GEM counterpart of DaySingleUpPercent, with the same ×100 / ÷100 round trip.
            get { return GetValue(() => GEMDaySingleUpPercent); }
            set { SetValue(() => GEMDaySingleUpPercent, value); }
        }

        /// <summary>
        /// 现价与之前K线收盘价对比
        /// </summary>
        public int LastPriceCondition
        {
            // An int passed through unchanged. Its values are not interpreted anywhere in this
            // class.
            get { return GetValue(() => LastPriceCondition); }
            set { SetValue(() => LastPriceCondition, value); }
        }

        /// <summary>
        /// 最高价买入价格之后天数（根，这里指前后天K线收盘至前后天K线最高价买入价格之内）
        /// </summary>
        public int HighPriceToBuyPriceDays
        {
            get { return GetValue(() => HighPriceToBuyPriceDays); }
            set { SetValue(() => HighPriceToBuyPriceDays, value); }
        }

        /// <summary>
        /// 最高价买入价格到现价内数据周期（根，这里指买入价到现价之间天数）
        /// </summary>
        public int HighPriceToLastPriceDays
        {
            get { return GetValue(() => HighPriceToLastPriceDays); }
            set { SetValue(() => HighPriceToLastPriceDays, value); }
        }


        /// <summary>
        /// 近期最高价判断数据周期差以内（根）
        /// </summary>
        public int HighPriceDaysOne
        {
            get { return GetValue(() => HighPriceDaysOne); }
            set { SetValue(() => HighPriceDaysOne, value); }
        }

        /// <summary>
        /// 近期最高价判断数据周期差以外（根）
        /// </summary>
        public int HighPriceDaysTwo
        {
            get { return GetValue(() => HighPriceDaysTwo); }
            set { SetValue(() => HighPriceDaysTwo, value); }
        }

        /// <summary>
        /// 成交量判断周期（根，当日至前N天内）
        /// </summary>
        public int BusinessAmountDays
        {
            get { return GetValue(() => BusinessAmountDays); }
            set { SetValue(() => BusinessAmountDays, value); }
        }

        /// <summary>
        /// 平均成交量判断周期（根，当日至前与第一次判断差之内的天数）
        /// </summary>
        public int AverageBusinessAmountDays
        {
            get { return GetValue(() => AverageBusinessAmountDays); }
            set { SetValue(() => AverageBusinessAmountDays, value); }
        }


        /// <summary>收盘价距离前一个高点n天(这里指的是数据点)</summary>
        public int Condition3HighToLowDays
        {
            // A count of data points, passed through unchanged. The matching threshold,
            // Condition3HighToLowDownPercent, is the value that gets percentage scaling.
            get { return GetValue(() => Condition3HighToLowDays); }
            set { SetValue(() => Condition3HighToLowDays, value); }
        }

        /// <summary>与前一个高点回落nPer,最高价跌幅不大于x%</summary>
        public double Condition3HighToLowDownPercent
        {
            // Stored as a fraction and shown as a percentage. A stored 0.08 is edited as 8.
            get { return GetValue(() => Condition3HighToLowDownPercent); }
            set { SetValue(() => Condition3HighToLowDownPercent, value); }
        }

        /// <summary>近期阳线根数</summary>
        public int Condition4DayMaleKlineCount
        {
            get { return GetValue(() => Condition4DayMaleKlineCount); }
            set { SetValue(() => Condition4DayMaleKlineCount, value); }
        }

        /// <summary>收盘价距离前一个高点n天(这里指的是数据点)</summary>
        public int Condition4LastToHighDays
        {
            get { return GetValue(() => Condition4LastToHighDays); }
            set { SetValue(() => Condition4LastToHighDays, value); }
        }


        /// <summary>与前一个高点区间天数，这里指的是与前一个高点的天数nn天范围内（数据点）开始计算</summary>
        public int Condition4HighPriceDaysOne
        {
            get { return GetValue(() => Condition4HighPriceDaysOne); }
            set { SetValue(() => Condition4HighPriceDaysOne, value); }
        }
        /// <summary>nn天以前（数据点）开始计算</summary>
        public int Condition4HighPriceDaysTwo
        {
            get { return GetValue(() => Condition4HighPriceDaysTwo); }
            set { SetValue(() => Condition4HighPriceDaysTwo, value); }
        }


        /// <summary>与前一个高点回落nPer,这里指最高价较前一个高点价跌幅不大于x%</summary>
        public int Condition4HighToLowDays
        {
            // Despite its summary, this is an int copied without scaling. The percentage limit for
            // condition 4 is Condition4HighToLowDownPercent.
            get { return GetValue(() => Condition4HighToLowDays); }
            set { SetValue(() => Condition4HighToLowDays, value); }
        }

        /// <summary>
        /// 与前一个高点回落度,这里指最高价较前一个高点价跌幅不大于x%
        /// </summary>
        public double Condition4HighToLowDownPercent
        {
            // Scaled by 100 on load and divided by 100 in IsValid, like the condition 3
            // percentage.
            get { return GetValue(() => Condition4HighToLowDownPercent); }
            set { SetValue(() => Condition4HighToLowDownPercent, value); }
        }

        /// <summary>
        /// 持有标的周线强转弱信号代码
        /// </summary>
        public bool EnablePositionCode
        {
            get { return GetValue(() => EnablePositionCode); }
            set { SetValue(() => EnablePositionCode, value); }
        }

        /// <summary>
        /// 买入委托金额
        /// </summary>
        public double EntrustBalance
        {
            // Unlike MaxEntrustBalance, this amount is neither divided on load nor multiplied in
            // IsValid, so it is edited in the stored unit.
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        /// <summary>
        /// 买入委托金额, 最大值
        /// </summary>
        public double MaxEntrustBalance
        {
            // Shown divided by 10000 and restored by multiplying by 10000 in IsValid. A stored
            // 50000 appears as 5, and an entered 12.5 is saved as 125000.
            get { return GetValue(() => MaxEntrustBalance); }
            set { SetValue(() => MaxEntrustBalance, value); }
        }

        /// <summary>
        /// 买入提价%
        /// </summary>
        public double EntrustPriceRateBuy
        {
            // Scaled by 100 for display. A stored 0.01 is entered as 1.
            get { return GetValue(() => EntrustPriceRateBuy); }
            set { SetValue(() => EntrustPriceRateBuy, value); }
        }

        /// <summary>
        /// 交易软件止损设置(%)
        /// </summary>
        public double PositionLossRate
        {
            // Both this and PositionProfitRate use the ×100 display scaling and are divided back
            // in IsValid.
            get { return GetValue(() => PositionLossRate); }
            set { SetValue(() => PositionLossRate, value); }
        }

        /// <summary>
        /// 交易软件止盈设置(%)
        /// </summary>
        public double PositionProfitRate
        {
            get { return GetValue(() => PositionProfitRate); }
            set { SetValue(() => PositionProfitRate, value); }
        }

        /// <summary>
        /// 当日涨停卖出%
        /// </summary>
        public double MaxUpPercent
        {
            // The plain and GEM variants of the sell and return thresholds each have their own
            // property. All four are scaled by 100.
            get { return GetValue(() => MaxUpPercent); }
            set { SetValue(() => MaxUpPercent, value); }
        }

        /// <summary>
        /// 涨跌幅大于M%收回  
        /// </summary>
        public double MaxUpPercentReturn
        {
            get { return GetValue(() => MaxUpPercentReturn); }
            set { SetValue(() => MaxUpPercentReturn, value); }
        }

        /// <summary>
        /// 创业板当日涨停卖出%
        /// </summary>
        public double GEMMaxUpPercent
        {
            get { return GetValue(() => GEMMaxUpPercent); }
            set { SetValue(() => GEMMaxUpPercent, value); }
        }

        /// <summary>
        /// 创业板涨跌幅大于M%收回 
        /// </summary>
        public double GEMMaxUpPercentReturn
        {
            get { return GetValue(() => GEMMaxUpPercentReturn); }
            set { SetValue(() => GEMMaxUpPercentReturn, value); }
        }

        /// <summary>
        /// 跌幅不大于X%
        /// </summary>
        public double DownPercent
        {
            get { return GetValue(() => DownPercent); }
            set { SetValue(() => DownPercent, value); }
        }

        /// <summary>
        /// 连续2日合计下跌不超过nn% 例如今天和昨天跌幅必须小于n%
        /// </summary>
        public double DownPercentByHighPrice
        {
            // Percentage, scaled like DownPercent. A stored 0.05 shows as 5.
            get { return GetValue(() => DownPercentByHighPrice); }
            set { SetValue(() => DownPercentByHighPrice, value); }
        }

        /// <summary>
        /// 破均线位支撑Y%收回
        /// </summary>
        public double LastKLineLowPriceRate
        {
            get { return GetValue(() => LastKLineLowPriceRate); }
            set { SetValue(() => LastKLineLowPriceRate, value); }
        }

        /// <summary>
        /// 破日K-nMa2均线支撑
        /// </summary>
        public double LastDayLowPriceRate
        {
            get { return GetValue(() => LastDayLowPriceRate); }
            set { SetValue(() => LastDayLowPriceRate, value); }
        }

        /// <summary>
        /// 上涨幅度不大于L%  
        /// </summary>
        public double LastKLineUpPercent
        {
            get { return GetValue(() => LastKLineUpPercent); }
            set { SetValue(() => LastKLineUpPercent, value); }
        }

        /// <summary>
        /// 收盘价 > 年K前一个阳线的开盘价
        /// </summary>
        public double LastKLineClosePriceRate
        {
            get { return GetValue(() => LastKLineClosePriceRate); }
            set { SetValue(() => LastKLineClosePriceRate, value); }
        }

        /// <summary>
        /// 放量：量≥x倍
        /// </summary>

        public double LastKLineBusinessVolumeRate
        {
            // A volume multiple, not a percentage. It is copied unchanged, so an entered 2 is
            // saved as 2.
            get { return GetValue(() => LastKLineBusinessVolumeRate); }
            set { SetValue(() => LastKLineBusinessVolumeRate, value); }
        }

        /// <summary>
        /// 换手率不小于K%
        /// </summary>
        public double CurrKLineTurnoverRatio
        {
            // Scaled by 100. A stored turnover of 0.03 is edited as 3.
            get { return GetValue(() => CurrKLineTurnoverRatio); }
            set { SetValue(() => CurrKLineTurnoverRatio, value); }
        }

        /// <summary>
        /// 交易软件减仓最大止损设置(%)
        /// </summary>
        public double EntrustPriceRateSell
        {
            // The last of the percentage properties. It is divided back at the end of the
            // conversion block in IsValid.
            get { return GetValue(() => EntrustPriceRateSell); }
            set { SetValue(() => EntrustPriceRateSell, value); }
        }

        /// <summary>
        /// Loads a stored parameter into the editable properties, converting from stored units to
        /// display units. Fractions are multiplied by 100 and MaxEntrustBalance is divided by
        /// 10000; counts, flags, EntrustBalance and LastKLineBusinessVolumeRate are copied
        /// unchanged.
        /// </summary>
        protected override void SetParameterValue(IToolParameter parameter)
        {
            // Only a WeekKLineMonitorParameter is read. Any other IToolParameter, or null, fails
            // the pattern, and every property keeps whatever value it already had.
            if (parameter is WeekKLineMonitorParameter parameter1)
            {
                EnableMain = parameter1.EnableMain;
                EnableSMSE = parameter1.EnableSMSE;
                EnableGEM = parameter1.EnableGEM;
                EnableKSH = parameter1.EnableKSH;
                MaleKLineCount = parameter1.MaleKLineCount;
                MaleKLineMaxCount = parameter1.MaleKLineMaxCount;
                // The first of the ×100 conversions. Each property multiplied here must have a
                // matching division by 100 in IsValid, or the saved value would be 100 times too
                // large. Products such as 0.07 × 100.0 may carry binary rounding into the
                // displayed number.
                MaleKLinesUpPercent = parameter1.MaleKLinesUpPercent * 100.0;
                SingleKLineCount = parameter1.SingleKLineCount;
                SingleUpPercent = parameter1.SingleUpPercent * 100.0;
                DayMaleKLineMaxCount = parameter1.DayMaleKLineMaxCount;
                DaySingleCount = parameter1.DaySingleCount;
                DaySingleUpPercent = parameter1.DaySingleUpPercent * 100.0;
                GEMDaySingleCount = parameter1.GEMDaySingleCount;
                GEMDaySingleUpPercent = parameter1.GEMDaySingleUpPercent * 100.0;
                LastPriceCondition = parameter1.LastPriceCondition;
                HighPriceToBuyPriceDays = parameter1.HighPriceToBuyPriceDays;
                HighPriceToLastPriceDays = parameter1.HighPriceToLastPriceDays;
                HighPriceDaysOne = parameter1.HighPriceDaysOne;
                HighPriceDaysTwo = parameter1.HighPriceDaysTwo;
                BusinessAmountDays = parameter1.BusinessAmountDays;
                AverageBusinessAmountDays = parameter1.AverageBusinessAmountDays;
                Condition3HighToLowDays = parameter1.Condition3HighToLowDays;
                // Condition 3 and condition 4 percentages are scaled, while their neighbouring day
                // counts are not.
                Condition3HighToLowDownPercent = parameter1.Condition3HighToLowDownPercent * 100.0;
                Condition4DayMaleKlineCount = parameter1.Condition4DayMaleKlineCount;
                Condition4LastToHighDays = parameter1.Condition4LastToHighDays;
                Condition4HighPriceDaysOne = parameter1.Condition4HighPriceDaysOne;
                Condition4HighPriceDaysTwo = parameter1.Condition4HighPriceDaysTwo;
                Condition4HighToLowDays = parameter1.Condition4HighToLowDays;
                Condition4HighToLowDownPercent = parameter1.Condition4HighToLowDownPercent * 100.0;
                EnablePositionCode = parameter1.EnablePositionCode;
                EntrustBalance = parameter1.EntrustBalance;
                // The one conversion in the opposite direction: a stored 30000 is shown as 3.
                // IsValid multiplies by 10000 to undo it.
                MaxEntrustBalance = parameter1.MaxEntrustBalance / 10000.0;
                EntrustPriceRateBuy = parameter1.EntrustPriceRateBuy * 100.0;
                PositionLossRate = parameter1.PositionLossRate * 100.0;
                PositionProfitRate = parameter1.PositionProfitRate * 100.0;
                MaxUpPercent = parameter1.MaxUpPercent * 100.0;
                MaxUpPercentReturn = parameter1.MaxUpPercentReturn * 100.0;
                GEMMaxUpPercent = parameter1.GEMMaxUpPercent * 100.0;
                GEMMaxUpPercentReturn = parameter1.GEMMaxUpPercentReturn * 100.0;
                DownPercent = parameter1.DownPercent * 100.0;
                DownPercentByHighPrice = parameter1.DownPercentByHighPrice * 100.0;
                LastKLineLowPriceRate = parameter1.LastKLineLowPriceRate * 100.0;
                LastDayLowPriceRate = parameter1.LastDayLowPriceRate * 100.0;
                LastKLineUpPercent = parameter1.LastKLineUpPercent * 100.0;
                LastKLineClosePriceRate = parameter1.LastKLineClosePriceRate * 100.0;
                // Deliberately left out of the scaling, matching its absence from the division
                // block in IsValid.
                LastKLineBusinessVolumeRate = parameter1.LastKLineBusinessVolumeRate;
                CurrKLineTurnoverRatio = parameter1.CurrKLineTurnoverRatio * 100.0;
                EntrustPriceRateSell = parameter1.EntrustPriceRateSell * 100.0;
            }
        }

        /// <summary>
        /// Converts the edited values back to stored units, then returns the base class's verdict.
        /// The board check runs first. If it fails, no conversion happens, so the displayed
        /// percentages stay intact for the user to correct and try again.
        /// </summary>
        protected override bool IsValid()
        {
            // All four board flags false means no board is selected. The method warns the user and
            // returns false before touching any value.
            if (!this.EnableMain
                && !this.EnableSMSE
                && !this.EnableGEM
                && !this.EnableKSH)
            {
                MessageBox.Warn("指数需勾选!", "参数");
                return false;
            }
            // From here the properties are rewritten in place. Once this block runs, they hold
            // stored units whatever base.IsValid later returns, and a second pass through this
            // point would divide again. For example, an entered 5 becomes 0.05, and a repeat pass
            // would make it 0.0005.
            this.MaleKLinesUpPercent /= 100.0;
            this.SingleUpPercent /= 100.0;
            this.DaySingleUpPercent /= 100.0;
            this.GEMDaySingleUpPercent /= 100.0;
            this.Condition3HighToLowDownPercent /= 100.0;
            this.Condition4HighToLowDownPercent /= 100.0;
            // Same ÷100 for the order-related rates. This list must cover exactly the properties
            // multiplied by 100 in SetParameterValue, including EntrustPriceRateSell at the end.
            this.EntrustPriceRateBuy /= 100.0;
            this.PositionLossRate /= 100.0;
            this.PositionProfitRate /= 100.0;
            this.MaxUpPercent /= 100.0;
            this.MaxUpPercentReturn /= 100.0;
            this.GEMMaxUpPercent /= 100.0;
            this.GEMMaxUpPercentReturn /= 100.0;
            this.DownPercent /= 100.0;
            this.DownPercentByHighPrice /= 100.0;
            this.LastKLineLowPriceRate /= 100.0;
            this.LastDayLowPriceRate /= 100.0;
            this.LastKLineUpPercent /= 100.0;
            this.LastKLineClosePriceRate /= 100.0;
            this.CurrKLineTurnoverRatio /= 100.0;
            this.EntrustPriceRateSell /= 100.0;
            // Reverses the display division. An entered 5 is restored to 50000, while
            // EntrustBalance is left unchanged.
            this.MaxEntrustBalance *= 10000.0;
            // The outcome now rests on the base check, applied to values already in stored units.
            return base.IsValid();
        }
    }
}
