/*
 * Holds the parameters of a time-sliced order algorithm as properties stored through the base
 * class's GetValue/SetValue, with working defaults set in the constructor. Clone copies each
 * setting into a fresh instance. Validate checks the start/end window against the current clock
 * and the slice step before a run, and shows a warning through the container's message box on each
 * failure. Validate also changes state: for three commission types it raises WithdrawalTime to at
 * least 60 before any time check runs.
 */
#pragma warning disable CS3021 
#pragma warning disable CS3001 
#pragma warning disable CS1591 
#pragma warning disable CS0618

using System.ComponentModel;
using TORREBEX.Log;
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Xpf.Grid;
using System.Runtime.CompilerServices;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoVwapSetting : AlgoSettingBase,ICloneable
    {
        #region init constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AlgoVwapSetting()
        {
            // Only the time of day matters here; the fixed 1900-01-01 date lets StartTime and
            // EndTime be compared with other times built the same way, as Validate does. The
            // default window runs from 09:30:00 to 14:59:00.
            StartTime = new DateTime(1900, 1, 1, 9, 30, 00);
            EndTime = new DateTime(1900, 1, 1, 14, 59, 00);
            RelativeLimitPrice = RelativeLimitPriceType.TickPriceMarketSide;
            LimitForm = LimitFormType.SubOrder;
            CompRef = CompRefType.None;
            TimeStep = AlgorithmicStepTpye.SliceTimeInterval_300;
            RoundingMethod = RoundType.CrossRound;
            TradeAMountEstimatedMethod = TradeAMountEstimatedMethodType.Historical;
            Handicap = CommissionType.Normal;
            OffsetAmount = 0;
            CommissionTimeRandomOffset = RandomOffsetType.Medium;
            ProcessAfterRestart = ProcessType.ContinueEnd;
            WithdrawalTime = 30;
            ContinuousCommissionTime = 5;
            // Pairs each CompRefType with a string, here only None and SP; the list is set only in
            // the constructor.
            CompRefList = new List<CompRefInfo>()
                              {
                                  new CompRefInfo()
                                      {
                                          Key = CompRefType.None,
                                          Value = "None"
                                      },
                                  new CompRefInfo()
                                      {
                                          Key = CompRefType.SP,
                                          Value = "SP"
                                      }
                              };
        }
        #endregion

        #region Get Set

        /// <summary>
        /// Every property below is read and written through the base class's GetValue/SetValue,
        /// passing a lambda that refers to the property itself rather than a backing field.
        /// </summary>
        public AlgorithmicStepTpye TimeStep
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => TimeStep); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => TimeStep, value); }
        }
        public RoundType RoundingMethod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => RoundingMethod); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RoundingMethod, value); }
        }
        public TradeAMountEstimatedMethodType TradeAMountEstimatedMethod
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => TradeAMountEstimatedMethod); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => TradeAMountEstimatedMethod, value); }
        }
        public CommissionType Handicap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {

                return GetValue(() => Handicap);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => Handicap, value);
            }

        }
        public int OffsetAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => OffsetAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => OffsetAmount, value); }
        }
        public RandomOffsetType CommissionTimeRandomOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CommissionTimeRandomOffset); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CommissionTimeRandomOffset, value); }
        }
        public ProcessType ProcessAfterRestart
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ProcessAfterRestart); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ProcessAfterRestart, value); }
        }
        public int WithdrawalTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => WithdrawalTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => WithdrawalTime, value); }
        }
        public int ContinuousCommissionTime
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ContinuousCommissionTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ContinuousCommissionTime, value); }
        }
        /// <summary>
        /// The only nullable setting and the only one in this region the constructor leaves
        /// unassigned.
        /// </summary>
        public int? UnitCycleCommissionAmountLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => UnitCycleCommissionAmountLimit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => UnitCycleCommissionAmountLimit, value); }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // Starting from the constructor means CompRefList is not copied: the clone gets a new
            // default list. LimitAmount and LimitPrice, which the constructor does not set, are
            // copied below along with the rest.
            AlgoVwapSetting vwapSetting = new AlgoVwapSetting();
            vwapSetting.StartTime = StartTime;
            vwapSetting.EndTime = EndTime;
            vwapSetting.RelativeLimitPrice = RelativeLimitPrice;
            vwapSetting.LimitForm = LimitForm;
            vwapSetting.LimitAmount = LimitAmount;
            vwapSetting.LimitPrice = LimitPrice;
            vwapSetting.CompRef = CompRef;
            vwapSetting.TimeStep = TimeStep;
            vwapSetting.RoundingMethod = RoundingMethod;
            vwapSetting.TradeAMountEstimatedMethod = TradeAMountEstimatedMethod;
            vwapSetting.Handicap = Handicap;
            vwapSetting.OffsetAmount = OffsetAmount;
            vwapSetting.CommissionTimeRandomOffset = CommissionTimeRandomOffset;
            vwapSetting.ProcessAfterRestart = ProcessAfterRestart;
            vwapSetting.WithdrawalTime = WithdrawalTime;
            vwapSetting.ContinuousCommissionTime = ContinuousCommissionTime;
            vwapSetting.UnitCycleCommissionAmountLimit = UnitCycleCommissionAmountLimit;
            return vwapSetting;
        }
        /// <summary>
        /// 检查原语参数是否合法.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            // Every failure path below reports through this control's MessageBox, so the setting
            // is expected to sit in a QCControl container.
            var tab = Container as QCControl;
            if ((Handicap == CommissionType.Direct_Crossing_Positive_Liquid)
                || (Handicap == CommissionType.Direct_Crossing_Negative_Liquid)
                || (Handicap == CommissionType.SATURDAY))
            {
                // Raises the value in place and keeps it even if a later check returns false. For
                // example, 30 becomes 60, while 90 is left alone.
                if (WithdrawalTime < 60) { WithdrawalTime = 60; };
            };

            // Formatting as HHmmss and parsing gives a comparable integer that ignores the date.
            // For example, 09:30:00 becomes 93000 and 14:59:00 becomes 145900. Equal start and end
            // times are rejected as well as reversed ones.
            var s = int.Parse(StartTime.ToString("HHmmss"));
            var e = int.Parse(EndTime.ToString("HHmmss"));
            if (e <= s)
            {
                
                tab.MessageBox.Show("Time Over",
                    "warn", MessageBoxButton.OK, MessageBoxImage.Warning);

                return false;
            }

            #region 启动时间合法性判断

            try
            {
                // Rejects a run started after the window closes. For example, a clock of 15:00:00
                // gives 150000, which is greater than 145900.
                var n = int.Parse(DateTime.Now.ToString("HHmmss"));
                if (n > e)
                {
                    tab.MessageBox.Show("Start Time Error",
                        "warn", MessageBoxButton.OK, MessageBoxImage.Warning);

                    return false;
                }
                // Puts the current clock on the same 1900-01-01 date so it can be compared
                // directly with StartTime.
                var newStart = new DateTime(1900, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                // The effective start is the later of StartTime and now. For example, with
                // StartTime 09:30 and a clock of 10:00, the span is measured from 10:00 to
                // EndTime.
                var gapSecond = Utility.GetSeconds(StartTime < newStart ? newStart : StartTime, EndTime);
                var offsetSecond = Utility.GetSliceSetp(TimeStep);
                // The remaining span must be strictly longer than one slice step, which
                // Utility.GetSliceSetp derives from TimeStep. Otherwise the run is refused.
                if (gapSecond <= offsetSecond)
                {
                    tab.MessageBox.Show("Time Range < Offset \r\nNeed To Adjust!",
                        "warn", MessageBoxButton.OK, MessageBoxImage.Warning);

                    return false;
                }
            }
            catch (Exception e1)
            {
                // Any exception from the parsing or the Utility calls in this block is shown by
                // its message, and validation fails.
                tab.MessageBox.Show(e1.Message,
                   "warn", MessageBoxButton.OK, MessageBoxImage.Warning);

                return false;
            }

            #endregion

            // Reached only after the time order, the clock and the slice-step span checks have all
            // passed.
            return true;
        }
    }
}
