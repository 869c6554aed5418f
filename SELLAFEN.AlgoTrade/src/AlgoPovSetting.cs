/*
 * Holds the settings for an algorithmic order and checks them before the order is placed. The
 * constructor fills in defaults, and each property stores its value through the base class's
 * GetValue and SetValue. Clone copies the settings into a new instance. Validate may first raise
 * WithdrawalTime, then checks the stored times and time step. On the first problem it finds, it
 * shows a warning through the container's message box and returns false.
 */
using System;
using System.Collections.Generic;
using QUABERIX.Common.Models;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoPovSetting : AlgoSettingBase, ICloneable
    {
        /// <summary>
        /// Sets the defaults a new setting starts with: a 9:30 to 14:59 window built by
        /// GetAlgoDateTime, rates of 50 for participation and handicap ratio, a withdrawal time of
        /// 30, and a unit-cycle amount limit of zero. Clone also relies on these, because it starts
        /// from a default instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlgoPovSetting()
        {
            StartTime = QCDateTimeUtility.GetAlgoDateTime(new TimeSpan(9, 30, 0));
            EndTime = QCDateTimeUtility.GetAlgoDateTime(new TimeSpan(14,59,0));
            RelativeLimitPrice = RelativeLimitPriceType.Buy1Sell1;
            LimitForm = LimitFormType.DiscountPoint;
            CompRef = CompRefType.SZIndex;
            TimeStep = AlgorithmicStepTpye.Second20;
            RoundingMethod = RoundType.No;
            Handicap = CommissionType.FillSlice;
            OffsetAmount = DefaultSetting.OffsetAmount;
            ProcessAfterRestart = ProcessType.Continue;
            WithdrawalTime = 30;
            ParticipationRate = 50;
            HandicapRatioLimit = 50;
            ContinuousCommissionTime = 5;
            UnitCycleCommissionAmountLimit = 0;
            // Seeds the reference choices with one entry whose key matches the default CompRef,
            // paired with its display text from DataResource.
            this.CompRefList = new List<CompRefInfo> { 
                new CompRefInfo{Key=CompRefType.SZIndex,Value=DataResource.AlgoSetting_CodeSZIndex}
            };
        }

        /// <summary>
        /// As with every property here, the lambda passed to GetValue and SetValue only tells the
        /// base class which property is meant, and the value lives in the base class's storage.
        /// Validate turns this step into a count of seconds through Utility.GetSliceSetp.
        /// </summary>
        public AlgorithmicStepTpye TimeStep
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<AlgorithmicStepTpye>(() => TimeStep);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<AlgorithmicStepTpye>(() => TimeStep, value);
            }
        }

        public RoundType RoundingMethod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<RoundType>(() => RoundingMethod);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<RoundType>(() => RoundingMethod, value);
            }
        }

        public double ParticipationRate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<double>(() => ParticipationRate);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<double>(() => ParticipationRate, value);
            }
        }

        public CommissionType Handicap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<CommissionType>(() => Handicap);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<CommissionType>(() => Handicap, value);
            }
        }

        public int OffsetAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<int>(() => OffsetAmount);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<int>(() => OffsetAmount, value);
            }
        }

        public double HandicapRatioLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<double>(() => HandicapRatioLimit);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<double>(() => HandicapRatioLimit, value);
            }
        }

        public ProcessType ProcessAfterRestart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<ProcessType>(() => ProcessAfterRestart);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<ProcessType>(() => ProcessAfterRestart, value);
            }
        }

        /// <summary>
        /// Validate raises this to 60 when it is lower and the commission type is one of the three
        /// fill-slice kinds. So the default of 30 does not survive validation under the default
        /// FillSlice handicap.
        /// </summary>
        public int WithdrawalTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<int>(() => WithdrawalTime);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<int>(() => WithdrawalTime, value);
            }
        }

        public int ContinuousCommissionTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<int>(() => ContinuousCommissionTime);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<int>(() => ContinuousCommissionTime, value);
            }
        }

        public int UnitCycleCommissionAmountLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<int>(() => UnitCycleCommissionAmountLimit);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue<int>(() => UnitCycleCommissionAmountLimit, value);
            }
        }

        /// <summary>
        /// Creates a fresh instance, so constructor defaults are set first, then overwrites them
        /// with this instance's values. LimitAmount and LimitPrice, which the constructor leaves
        /// unset, are copied as well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            AlgoPovSetting result = new AlgoPovSetting();
            result.StartTime = this.StartTime;
            result.EndTime = this.EndTime;
            result.RelativeLimitPrice = this.RelativeLimitPrice;
            result.LimitForm = this.LimitForm;
            result.LimitAmount = this.LimitAmount;
            result.LimitPrice = this.LimitPrice;
            result.CompRef = this.CompRef;
            result.TimeStep = this.TimeStep;
            result.RoundingMethod = this.RoundingMethod;
            result.Handicap = this.Handicap;
            result.Handicap = this.Handicap;
            result.OffsetAmount = this.OffsetAmount;
            result.ProcessAfterRestart = this.ProcessAfterRestart;
            result.ParticipationRate = this.ParticipationRate;
            result.HandicapRatioLimit = this.HandicapRatioLimit;
            result.WithdrawalTime = this.WithdrawalTime;
            result.ContinuousCommissionTime = this.ContinuousCommissionTime;
            result.UnitCycleCommissionAmountLimit = this.UnitCycleCommissionAmountLimit;
            return result;
        }

        /// <summary>
        /// The checks run in a fixed order and stop at the first failure. The WithdrawalTime
        /// adjustment happens before any check, so it sticks even when validation fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            // The cast happens outside the try block, so a Container that is not a QCControl
            // throws instead of being reported in a message box.
            QCControl qcControl = (QCControl)Container;
            if (Handicap == CommissionType.FillSlice ||
                Handicap == CommissionType.PassiveFillSlice || 
                Handicap == CommissionType.ActiveFillSlice)
            {
                if (WithdrawalTime < 60)
                    WithdrawalTime = 60;
            }
            // Formatting with "Hmm" gives the hour without padding plus two-digit minutes, so 9:30
            // becomes 930 and 14:59 becomes 1459, and plain integer comparison orders the times
            // correctly. Seconds are ignored, so a start and end within the same minute count as
            // equal and are rejected.
            int startTime = int.Parse(StartTime.ToString("Hmm"));
            int endTime = int.Parse(EndTime.ToString("Hmm"));
            if (endTime <= startTime)
            {
                qcControl.MessageBox.Show("开始时间必须小于结束时间", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            try
            {
                // The current minute is compared the same way. At 15:00 nowTime is 1500, which
                // exceeds 1459, so the order is refused; at 14:59 it still passes.
                int nowTime = int.Parse(DateTime.Now.ToString("Hmm"));
                if (nowTime > endTime)
                {
                    qcControl.MessageBox.Show("已过结束时间，不能继续下单！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                // The current time of day is placed on 1 January 1900 so that the later of it and
                // StartTime can start the remaining window. That choice compares full DateTime
                // values, dates included.
                DateTime currentTime = new DateTime(1900, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                // The seconds left between that start and EndTime must be greater than the seconds
                // in one time step. A window no longer than a single step is rejected.
                int secList = Utility.GetSeconds(StartTime < currentTime ? currentTime : StartTime, EndTime);
                int totalSec = Utility.GetSliceSetp(TimeStep);
                if (secList <= totalSec)
                {
                    qcControl.MessageBox.Show("起始时间结束时间，请重新设置！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception from the parsing or the Utility calls inside the try is shown by
                // its message and treated as a failed validation.
                qcControl.MessageBox.Show(e.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Reaching here means the window is ordered, its end has not passed, and it is longer
            // than one step.
            return true;
        }
    }
}
