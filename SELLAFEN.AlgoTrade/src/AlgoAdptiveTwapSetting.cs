/*
 * Holds the settings for an adaptive TWAP algorithmic order. Each property stores its value
 * through the base class's lambda-keyed GetValue/SetValue. The constructor seeds the defaults,
 * Clone copies the editable values into a fresh instance, and Validate checks the trading window
 * before the order goes out. Validate may raise WithdrawalTime in place. It reports each failure
 * through the container's message box, so Container must be a QCControl.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// ADAPTIVETWAP算法参数设置
    /// </summary>
    public class AlgoAdptiveTwapSetting : AlgoSettingBase, ICloneable
    {
        /// <summary>
        /// Sets the defaults shown to the user. StartTime and EndTime sit on the date 1900-01-01
        /// because only their time of day is used; Validate compares them as HHmmss values.
        /// </summary>
        public AlgoAdptiveTwapSetting()
        {
            StartTime = new DateTime(1900, 1, 1, 9, 30, 0);
            EndTime = new DateTime(1900, 1, 1, 14, 59, 0);
            TimeStep = AlgorithmicStepTpye.M5;
            RoundingMethod = RoundType.DesirablePrice;
            this.Handicap = CommissionType.BelowDealerDyBelowN;
            OffsetAmount = 0;
            AdjustRateHigh = 0.2;
            Threshold = 0.1;
            CommissionTimeRandomOffset = RandomOffsetType.Second3;
            TimeRangeToAdjust = TimeRangeToAdaptiveType.FullTime;
            ProcessAfterRestart = ProcessType.AveragingHistoryOnRestart;
            RelativeLimitPrice = RelativeLimitPriceType.UseJustLimitPrice;
            LimitForm = LimitFormType.Lot;
            CompRef = CompRefType.Disabled;
            ContinuousCommissionTime = 5;
            WithdrawalTime = 30;
            // Pairs each CompRefType with the text shown for it. Clone does not copy this list,
            // since the constructor of the new instance builds its own.
            CompRefList = new List<CompRefInfo>
            {
                new CompRefInfo { Key = CompRefType.Disabled, Value = "不参与对敲自调整" },
                new CompRefInfo { Key = CompRefType.Enable,   Value = "参与对敲自调整" },
            };

        }

        /// <summary>
        /// Validate turns this step into a slice length through Utility.GetSliceSetp, and the
        /// remaining window must be longer than that length.
        /// </summary>
        public AlgorithmicStepTpye TimeStep
        {
            get { return GetValue(() => TimeStep); }
            set { SetValue(() => TimeStep, value); }
        }

        public RoundType RoundingMethod
        {
            get { return GetValue(() => RoundingMethod); }
            set { SetValue(() => RoundingMethod, value); }
        }

        public CommissionType Handicap
        {
            get { return GetValue(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }

        public int OffsetAmount
        {
            get { return GetValue(() => OffsetAmount); }
            set { SetValue(() => OffsetAmount, value); }
        }

        public double Threshold
        {
            get { return GetValue(() => Threshold); }
            set { SetValue(() => Threshold, value); }
        }

        public double AdjustRateHigh
        {
            get { return GetValue(() => AdjustRateHigh); }
            set { SetValue(() => AdjustRateHigh, value); }
        }

        public RandomOffsetType CommissionTimeRandomOffset
        {
            get { return GetValue(() => CommissionTimeRandomOffset); }
            set { SetValue(() => CommissionTimeRandomOffset, value); }
        }

        public ProcessType ProcessAfterRestart
        {
            get { return GetValue(() => ProcessAfterRestart); }
            set { SetValue(() => ProcessAfterRestart, value); }
        }

        /// <summary>
        /// Nullable, and the constructor does not set it, so it starts as null.
        /// </summary>
        public int? UnitCycleCommissionAmountLimit
        {
            get { return GetValue(() => UnitCycleCommissionAmountLimit); }
            set { SetValue(() => UnitCycleCommissionAmountLimit, value); }
        }

        public int ContinuousCommissionTime
        {
            get { return GetValue(() => ContinuousCommissionTime); }
            set { SetValue(() => ContinuousCommissionTime, value); }
        }

        public int WithdrawalTime
        {
            get { return GetValue(() => WithdrawalTime); }
            set { SetValue(() => WithdrawalTime, value); }
        }

        public TimeRangeToAdaptiveType TimeRangeToAdjust
        {
            get { return GetValue(() => TimeRangeToAdjust); }
            set { SetValue(() => TimeRangeToAdjust, value); }
        }

        /// <summary>
        /// Builds the copy through the constructor, so CompRefList and any value not assigned here
        /// keep the constructor's defaults.
        /// </summary>
        public object Clone()
        {
            var setting = new AlgoAdptiveTwapSetting();
            setting.StartTime = this.StartTime;
            setting.EndTime = this.EndTime;
            setting.RelativeLimitPrice = this.RelativeLimitPrice;
            setting.LimitForm = this.LimitForm;
            setting.LimitAmount = this.LimitAmount;
            setting.LimitPrice = this.LimitPrice;
            setting.CompRef = this.CompRef;
            setting.TimeStep = this.TimeStep;
            setting.Handicap = this.Handicap;
            setting.RoundingMethod = this.RoundingMethod;
            setting.Handicap = this.Handicap;
            setting.OffsetAmount = this.OffsetAmount;
            setting.AdjustRateHigh = this.AdjustRateHigh;
            setting.TimeRangeToAdjust = this.TimeRangeToAdjust;
            setting.Threshold = this.Threshold;
            setting.CommissionTimeRandomOffset = this.CommissionTimeRandomOffset;
            setting.ProcessAfterRestart = this.ProcessAfterRestart;
            setting.WithdrawalTime = this.WithdrawalTime;
            setting.UnitCycleCommissionAmountLimit = this.UnitCycleCommissionAmountLimit;
            setting.ContinuousCommissionTime = this.ContinuousCommissionTime;
            return setting;
        }

        public override bool Validate()
        {
            var mc = (QCControl)Container;

            // For these three interval-weighted commission types, WithdrawalTime is raised to at
            // least 60. For example, the default of 30 becomes 60. This changes the setting
            // itself, not just the check.
            if (this.Handicap == CommissionType.VolumeWeightedInterval || this.Handicap == CommissionType.PriceVolumeWeightedInterval || this.Handicap == CommissionType.OneMinutesWeightedInterval)
            {
                if (this.WithdrawalTime < 60)
                    this.WithdrawalTime = 60;
            }

            // Turning each time into an HHmmss integer makes it comparable as a number, so
            // 09:30:00 becomes 93000 and 14:59:00 becomes 145900. Equal start and end times also
            // fail. This parse sits outside the try block.
            int startTime = int.Parse(this.StartTime.ToString("HHmmss"));
            int endTime = int.Parse(this.EndTime.ToString("HHmmss"));
            if (startTime >= endTime)
            {
                mc.MessageBox.Show("开始时间不能晚于结束时间", "算法下单", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            try
            {
                int now = int.Parse(DateTime.Now.ToString("HHmmss"));
                // A current time equal to endTime passes this test. It then fails the slice check
                // below, because no time is left.
                if (now > endTime)
                {
                    mc.MessageBox.Show("结束时间已经过去", "算法下单", MessageBoxButton.OK, MessageBoxImage.Warning);

                    return false;
                }

                // Puts the current time of day on the same 1900 date so it can be compared with
                // StartTime and EndTime.
                DateTime tmpTime = new DateTime(1900, 1, 1,
                    DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);

                // The window starts at whichever is later, now or StartTime. This way a start time
                // that has already passed is measured from the present moment.
                var seconds = Utility.GetSeconds(
                    (this.StartTime < tmpTime ? tmpTime : this.StartTime), this.EndTime);
                int steps = Utility.GetSliceSetp(this.TimeStep);

                // The window must be strictly longer than one slice. A window exactly one step
                // long is rejected.
                if (seconds <= steps)
                {
                    mc.MessageBox.Show("当前时间段与时间步长不匹配,必须大于时间步长", "算法下单", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception err)
            {
                // Any exception from the parsing or the Utility calls is shown as a warning and
                // turns into a failed validation instead of propagating.
                mc.MessageBox.Show(err.Message, "算法下单", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Reached only after every check has passed, including any WithdrawalTime adjustment
            // made above.
            return true;
        }
    }
}
