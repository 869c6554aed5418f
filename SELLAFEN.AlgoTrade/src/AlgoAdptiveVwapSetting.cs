/*
 * Holds the user-editable parameters of an adaptive VWAP order and checks them before submission.
 * The constructor fills in defaults, and each property reads and writes through the base class's
 * GetValue/SetValue, keyed by a lambda naming the property. Clone copies the values into a fresh
 * instance. Validate may raise WithdrawalTime and then rejects time windows that cannot be carried
 * out, showing a warning through the owning QCControl.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoAdptiveVwapSetting : AlgoSettingBase,ICloneable
    {
        /// <summary>
        /// Dates are fixed at 1900-01-01 so that only the time of day carries meaning. Validate
        /// builds "now" on that same date so the two can be compared directly.
        /// </summary>
        public AlgoAdptiveVwapSetting()
        {
            this.StartTime = new DateTime(1900, 1, 1, 9, 30, 0);
            this.EndTime = new DateTime(1900, 1, 1, 14, 59, 0);
            this.TimeStep = AlgorithmicStepTpye.FiveMins;
            this.RoundingMethod = RoundType.Off;
            this.TradeAMountEstimatedMethod = TradeAMountEstimatedMethodType.Self;
            this.Handicap = CommissionType.SWP;
            this.OffsetAmount = 0;
            this.AdjustRateHigh = (double)0.2;
            this.Threshold = 0.10;
            this.CommissionTimeRandomOffset = RandomOffsetType.Thirty;
            this.TimeRangeToAdjust = TimeRangeToAdaptiveType.TodayRemainder;
            this.ProcessAfterRestart = ProcessType.Cumulative;
            this.RelativeLimitPrice = RelativeLimitPriceType.None;
            this.LimitForm = LimitFormType.Change;
            this.CompRef = CompRefType.Side;

            this.ContinuousCommissionTime = 5;
            this.WithdrawalTime = 30;
            

            // Options offered for CompRef. Clone does not copy this list because every new
            // instance builds its own here.
            this.CompRefList = new List<CompRefInfo>() 
            {
                new CompRefInfo{Key = CompRefType.Side, Value = "买方"},
                new CompRefInfo{Key = CompRefType.QUABERIX8, Value = "QUABERIX8"}
            };
            
            

        }
        public AlgorithmicStepTpye TimeStep
        {
            get { return GetValue(() => TimeStep); }
            set { SetValue(() => TimeStep, value); }
        }
        public RoundType RoundingMethod { get { return GetValue(() => RoundingMethod); } set { SetValue(() => RoundingMethod, value); } }
        public TradeAMountEstimatedMethodType TradeAMountEstimatedMethod { get { return GetValue(() => TradeAMountEstimatedMethod); } set { SetValue(() => TradeAMountEstimatedMethod, value); } }
        public CommissionType Handicap {
            get { return GetValue(() => this.Handicap); }
            set { SetValue(() => this.Handicap, value); }
        }
        public int OffsetAmount { get { return GetValue(() => OffsetAmount); } set { SetValue(() => OffsetAmount, value); } }
        public double AdjustRateHigh { get { return GetValue(() => AdjustRateHigh); } set { SetValue(() => AdjustRateHigh, value); } }
        public double Threshold { get { return GetValue(() => Threshold); } set { SetValue(() => Threshold, value); } }
        
        public ProcessType ProcessAfterRestart { get { return GetValue(() => ProcessAfterRestart); } set { SetValue(() => ProcessAfterRestart, value); } }
        public RandomOffsetType CommissionTimeRandomOffset { get { return GetValue(() => CommissionTimeRandomOffset); } set { SetValue(() => CommissionTimeRandomOffset, value); } }
        /// <summary>
        /// The constructor never assigns this, so it keeps whatever GetValue returns for an unset
        /// value until a caller sets it.
        /// </summary>
        public int? UnitCycleCommissionAmountLimit { get { return GetValue(() => UnitCycleCommissionAmountLimit); } set { SetValue(() => UnitCycleCommissionAmountLimit, value); } }
        public TimeRangeToAdaptiveType TimeRangeToAdjust { get { return GetValue(() => TimeRangeToAdjust); } set { SetValue(() => TimeRangeToAdjust, value); } }
        public int WithdrawalTime { get { return GetValue(() => WithdrawalTime); } set { SetValue(() => WithdrawalTime, value); } }
        public int ContinuousCommissionTime { get { return GetValue(() => ContinuousCommissionTime); } set { SetValue(() => ContinuousCommissionTime, value); } }
       
        /// <summary>
        /// Returns a new instance whose constructor defaults are overwritten by this object's
        /// values. A setting added later must also be copied here, or clones silently fall back to
        /// the default.
        /// </summary>
        public object Clone()
        {
            AlgoAdptiveVwapSetting _Clone = new AlgoAdptiveVwapSetting();
            _Clone.StartTime = this.StartTime;
            _Clone.EndTime = this.EndTime;
            _Clone.RelativeLimitPrice = this.RelativeLimitPrice;
            _Clone.TradeAMountEstimatedMethod = this.TradeAMountEstimatedMethod;
            _Clone.LimitForm = this.LimitForm;
            _Clone.LimitAmount = this.LimitAmount;
            _Clone.LimitPrice = this.LimitPrice;
            _Clone.CompRef = this.CompRef;
                
            _Clone.TimeStep = this.TimeStep;
            _Clone.Handicap = this.Handicap;
            _Clone.RoundingMethod = this.RoundingMethod;
             _Clone.Handicap = this.Handicap;
            _Clone.OffsetAmount = this.OffsetAmount;
            _Clone.AdjustRateHigh = this.AdjustRateHigh;
            _Clone.TimeRangeToAdjust = this.TimeRangeToAdjust;
            _Clone.Threshold = this.Threshold;
            _Clone.CommissionTimeRandomOffset = this.CommissionTimeRandomOffset;
            _Clone.ProcessAfterRestart = this.ProcessAfterRestart;
            _Clone.WithdrawalTime = this.WithdrawalTime;
            _Clone.UnitCycleCommissionAmountLimit = this.UnitCycleCommissionAmountLimit;
            _Clone.ContinuousCommissionTime = this.ContinuousCommissionTime;
            return _Clone;
        }

        /// <summary>
        /// Returns false after showing a warning at the first failed check. It can also change
        /// WithdrawalTime as a side effect, even when validation later fails.
        /// </summary>
        public override bool Validate()
        {
            // Container must be a QCControl. Otherwise this cast throws outside the try block,
            // before any check runs.
            QCControl c1 = (QCControl)this.Container;

            // For these three commission types, WithdrawalTime has a floor of 60. For example, the
            // default of 30 becomes 60.
            if (Handicap == CommissionType.UCC || Handicap == CommissionType.LCC || Handicap == CommissionType.SCC)
            {
                if (WithdrawalTime < 60)
                    WithdrawalTime = 60;
            }            

            // Encoding a time as an HHmmss integer makes numeric order match clock order and
            // ignores the date. For example, 09:30:00 becomes 93000 and 14:59:00 becomes 145900.
            int interTime1 = int.Parse(StartTime.ToString("HHmmss"));
            int interTime2 = int.Parse(EndTime.ToString("HHmmss"));
            // Equal times also fail, so the window must have a positive length.
            if (interTime2 <= interTime1)
            {
                c1.MessageBox.Show("委托终止时间必须大于委托生效时间", "参数校验失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
                

            try
            {
                int nowTime = int.Parse(DateTime.Now.ToString("HHmmss"));
                
                // A current time after the end of the window cannot be used at all. A current time
                // equal to the end passes this check, but the slice check below then rejects it.
                if (nowTime > interTime2)
                {
                    c1.MessageBox.Show("当前时间不能完成委托", "参数校验失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                DateTime now = DateTime.Now;
                DateTime no = new DateTime(1900, 1, 1, now.Hour, now.Minute, now.Second);
                // The effective start is the later of StartTime and now, so a window that has
                // already begun is measured from the present.
                DateTime st = StartTime < no ? no : StartTime;
                int iSeconds = Utility.GetSeconds(st, EndTime);
                int iTime = Utility.GetSliceSetp(TimeStep);
                // The remaining span must be longer than one TimeStep slice. Otherwise not even
                // one full slice fits before EndTime.
                if (iSeconds <= iTime)
                {
                    c1.MessageBox.Show("委托截止时间太靠近当前时间,不能完成委托", "参数校验失败", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception here, such as one from the Utility calls, is reported with its
                // message and treated as a failed validation.
                c1.MessageBox.Show(ex.Message, "参数校验失败", MessageBoxButton.OK, MessageBoxImage.Warning);        
                return false;
            }
            return true;
        }
    }
}
