/*
 * Holds the settings for a time-sliced order run and checks them before use. The constructor fills
 * in defaults, and each property reads and writes through the base GetValue/SetValue helpers,
 * keyed by its own expression. Clone copies the settings one by one into a new instance. Validate
 * needs Container to be a QCControl, because it reports each failure through that control's
 * MessageBox. Validate can also raise WithdrawalTime as a side effect, and it returns false at the
 * first failed check.
 */
namespace SELLAFEN.AlgoTrade
{
    using TORREBEX.WPF.Core;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class AlgoTwapSetting : AlgoSettingBase, ICloneable
    {
        /// <summary>
        /// The times sit on one fixed date, so only the time of day counts; the default window runs
        /// from 9:30 to 14:59.
        /// </summary>
        public AlgoTwapSetting()
        {
            this.StartTime = new DateTime(0x76c, 1, 1, 9, 30, 0);
            this.EndTime = new DateTime(0x76c, 1, 1, 14, 0x3b, 0);
            this.RelativeLimitPrice = RelativeLimitPriceType.Near;
            this.LimitForm = LimitFormType.Limit;
            this.CompRef = CompRefType.Main;
            this.TimeStep = AlgorithmicStepTpye.FiveMinute;
            this.RoundingMethod = RoundType.Normal;
            this.Handicap = CommissionType.Numeric;
            this.OffsetAmount = 0;
            this.IsToMarketCommission = false;
            this.CommissionTimeRandomOffset = RandomOffsetType.Forwad;
            this.SubQuantityRandomOffset = SubQuantityRandomOffsetType.Average;
            this.ProcessAfterRestart = ProcessType.ContinueExecution;
            // WithdrawalTime starts at 30, below the floor of 60 that Validate enforces for some
            // Handicap types; the default Numeric handicap is not one of them.
            this.WithdrawalTime = 30;
            this.ContinuousCommissionTime = 5;
            // Maps the two CompRefType values to text keys.
            this.CompRefList = new List<CompRefInfo>
            {
                new CompRefInfo { Key = CompRefType.Main, Value = "AlgoRelyMainWare" },
                new CompRefInfo { Key = CompRefType.Underline, Value = "AlgoRelyUnderlineWare" }
            };
        }

        /// <summary>
        /// Validate reads the slice length for this value through Utility.GetSliceSetp and compares
        /// it with the remaining window.
        /// </summary>
        public AlgorithmicStepTpye TimeStep
        {
            get
            {
                return base.GetValue<AlgorithmicStepTpye>(() => this.TimeStep);
            }
            set
            {
                base.SetValue<AlgorithmicStepTpye>(() => this.TimeStep, value);
            }
        }

        public RoundType RoundingMethod
        {
            get
            {
                return base.GetValue<RoundType>(() => this.RoundingMethod);
            }
            set
            {
                base.SetValue<RoundType>(() => this.RoundingMethod, value);
            }
        }

        public CommissionType Handicap
        {
            get
            {
                return base.GetValue<CommissionType>(() => this.Handicap);
            }
            set
            {
                base.SetValue<CommissionType>(() => this.Handicap, value);
            }
        }

        public int OffsetAmount
        {
            get
            {
                return base.GetValue<int>(() => this.OffsetAmount);
            }
            set
            {
                base.SetValue<int>(() => this.OffsetAmount, value);
            }
        }

        public bool IsToMarketCommission
        {
            get
            {
                return base.GetValue<bool>(() => this.IsToMarketCommission);
            }
            set
            {
                base.SetValue<bool>(() => this.IsToMarketCommission, value);
            }
        }

        public RandomOffsetType CommissionTimeRandomOffset
        {
            get
            {
                return base.GetValue<RandomOffsetType>(() => this.CommissionTimeRandomOffset);
            }
            set
            {
                base.SetValue<RandomOffsetType>(() => this.CommissionTimeRandomOffset, value);
            }
        }

        public SubQuantityRandomOffsetType SubQuantityRandomOffset
        {
            get
            {
                return base.GetValue<SubQuantityRandomOffsetType>(() => this.SubQuantityRandomOffset);
            }
            set
            {
                base.SetValue<SubQuantityRandomOffsetType>(() => this.SubQuantityRandomOffset, value);
            }
        }

        public ProcessType ProcessAfterRestart
        {
            get
            {
                return base.GetValue<ProcessType>(() => this.ProcessAfterRestart);
            }
            set
            {
                base.SetValue<ProcessType>(() => this.ProcessAfterRestart, value);
            }
        }

        public int WithdrawalTime
        {
            get
            {
                return base.GetValue<int>(() => this.WithdrawalTime);
            }
            set
            {
                base.SetValue<int>(() => this.WithdrawalTime, value);
            }
        }

        public int ContinuousCommissionTime
        {
            get
            {
                return base.GetValue<int>(() => this.ContinuousCommissionTime);
            }
            set
            {
                base.SetValue<int>(() => this.ContinuousCommissionTime, value);
            }
        }

        /// <summary>
        /// Nullable and not set by the constructor.
        /// </summary>
        public int? UnitCycleCommissionAmountLimit
        {
            get
            {
                return base.GetValue<int?>(() => this.UnitCycleCommissionAmountLimit);
            }
            set
            {
                base.SetValue<int?>(() => this.UnitCycleCommissionAmountLimit, value);
            }
        }

        /// <summary>
        /// Copies each listed property into a fresh instance. CompRefList is not copied: the copy
        /// keeps the list that its own constructor builds.
        /// </summary>
        public object Clone()
        {
            return new AlgoTwapSetting
            {
                StartTime = this.StartTime,
                EndTime = this.EndTime,
                RelativeLimitPrice = this.RelativeLimitPrice,
                LimitForm = this.LimitForm,
                LimitAmount = this.LimitAmount,
                LimitPrice = this.LimitPrice,
                CompRef = this.CompRef,
                TimeStep = this.TimeStep,
                RoundingMethod = this.RoundingMethod,
                Handicap = this.Handicap,
                OffsetAmount = this.OffsetAmount,
                IsToMarketCommission = this.IsToMarketCommission,
                CommissionTimeRandomOffset = this.CommissionTimeRandomOffset,
                SubQuantityRandomOffset = this.SubQuantityRandomOffset,
                ProcessAfterRestart = this.ProcessAfterRestart,
                WithdrawalTime = this.WithdrawalTime,
                UnitCycleCommissionAmountLimit = this.UnitCycleCommissionAmountLimit,
                ContinuousCommissionTime = this.ContinuousCommissionTime
            };
        }

        public override bool Validate()
        {
            QCControl container = (QCControl)base.Container;
            // This is true when Handicap is Special, ActAmount or TotalActAmount. For those types
            // WithdrawalTime is raised to at least 60, so 30 becomes 60, and the change stays on
            // this object even if a later check fails.
            if (!((this.Handicap != CommissionType.Special) && (this.Handicap != CommissionType.ActAmount)) || (this.Handicap == CommissionType.TotalActAmount))
            {
                if (this.WithdrawalTime < 60)
                {
                    this.WithdrawalTime = 60;
                }
            }
            // The times are compared as HHmmss integers, so the date is ignored: 09:30:00 becomes
            // 93000 and 14:59:00 becomes 145900. An end time equal to or earlier than the start is
            // rejected.
            int startTime = int.Parse(this.StartTime.ToString("HHmmss"));
            int endTime = int.Parse(this.EndTime.ToString("HHmmss"));
            if (endTime <= startTime)
            {
                container.MessageBox.Show("AlgoMsgStartOrEndTimeError", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            try
            {
                // Rejects a window whose end has already passed today; a current time equal to the
                // end still passes this check.
                int currentTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                if (currentTime > endTime)
                {
                    container.MessageBox.Show("AlgoMsgStopTimeError", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                // Moves the current time onto the same fixed date as the settings, so it can be
                // compared with StartTime.
                DateTime now = new DateTime(0x76c, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                // The remaining seconds run from the later of the start time and now up to the
                // end: at 10:00 with a 9:30 start they are counted from 10:00. The window must be
                // strictly longer than the step from GetSliceSetp, compared as a plain number.
                int seconds = Utility.GetSeconds((this.StartTime < now) ? now : this.StartTime, this.EndTime);
                int steps = Utility.GetSliceSetp(this.TimeStep);
                if (seconds <= steps)
                {
                    container.MessageBox.Show("AlgoMsgIntervalTimeError", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            catch (Exception exception)
            {
                // Any exception from the parsing or the Utility calls is shown with its message,
                // and validation fails.
                container.MessageBox.Show(exception.Message.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
    }
}
