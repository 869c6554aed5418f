/*
 * Holds the settings for one algorithmic order and validates them before use. Each property keeps
 * its value in the base class's store, reached through GetValue and SetValue. The constructor
 * fills in defaults, and Clone builds a new instance that starts from those defaults before
 * copying values over. Validate may raise WithdrawalTime before checking the time window. On the
 * first failed check it shows a message box from the QCControl container and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Windows;
using SELLAFEN;
namespace SELLAFEN.AlgoTrade
{
    public class AlgoISSetting : AlgoSettingBase, ICloneable
    {
       
        /// <summary>
        /// 交易时钟
        /// </summary>
        public AlgorithmicStepTpye TimeStep
        {
            // The lambda names this property, and that name is the key the base class's GetValue
            // and SetValue use to read and store the value.
            get { return GetValue(() => TimeStep); }
            set { SetValue(() => TimeStep, value); }
        }
        /// <summary>
        /// 委托取整方式
        /// </summary>
        public RoundType RoundingMethod
        {
            get { return GetValue(() => RoundingMethod); }
            set { SetValue(() => RoundingMethod, value); }
        }
        /// <summary>
        /// 方向限定
        /// </summary>
        public CommissionType Handicap
        {
            get { return GetValue(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }        
        /// <summary>
        /// 委托量偏差值
        /// </summary>
        public int OffsetAmount
        {
            get { return GetValue(() => OffsetAmount); }
            set { SetValue(() => OffsetAmount, value); }
        }
        /// <summary>
        /// 占用比
        /// </summary>
        public double WaitRiskDisgust
        {
            get { return GetValue(() => WaitRiskDisgust); }
            set { SetValue(() => WaitRiskDisgust, value); }
        }
        /// <summary>
        /// 算法重启后续操作
        /// </summary>
        public ProcessType ProcessAfterRestart
        {
            get { return GetValue(() => ProcessAfterRestart); }
            set { SetValue(() => ProcessAfterRestart, value); }
        }
        /// <summary>
        /// 时间阈值
        /// </summary>
        public int WithdrawalTime
        {
            get { return GetValue(() => WithdrawalTime); }
            set { SetValue(() => WithdrawalTime, value); }
        }
        /// <summary>
        /// 持续委托时间
        /// </summary>
        public int ContinuousCommissionTime
        {
            get { return GetValue(() => ContinuousCommissionTime); }
            set { SetValue(() => ContinuousCommissionTime, value); }
        }

        /// <summary>
        /// 单次周期委托数量上限
        /// </summary>
        public int? UnitCycleCommissionAmountLimit
        {
            get { return GetValue(() => UnitCycleCommissionAmountLimit); }
            set { SetValue(() => UnitCycleCommissionAmountLimit, value); }
        }

        /// <summary>
        /// The default trading window runs from 9:30 to 14:59 on the fixed date 1900-01-01, so only
        /// the time of day is meaningful. Validate builds the current time on the same date so the
        /// two can be compared directly.
        /// </summary>
        public AlgoISSetting()
        {
            StartTime = new DateTime(1900, 1, 1, 9, 30, 0);
            EndTime = new DateTime(1900, 1, 1, 14, 59, 00);
            RelativeLimitPrice = RelativeLimitPriceType.price;
            LimitForm = LimitFormType.LimitPrice;
            CompRef = CompRefType.NBBO;
            TimeStep = AlgorithmicStepTpye.One;
            RoundingMethod = RoundType.Round;
            Handicap = CommissionType.None;
            OffsetAmount = 0;
            WaitRiskDisgust = 0.1;
            ProcessAfterRestart = ProcessType.ContinueExecution;
            WithdrawalTime = 30;
            ContinuousCommissionTime = 5;
            // The comparison reference list starts with one NBBO entry, which matches the CompRef
            // default set above.
            CompRefList = new List<CompRefInfo>()
                 { 
                     new CompRefInfo(){ Key=CompRefType.NBBO, Value=Strings.PublicPrice }
                 };
        }

        /// <summary>
        /// The copy is made through the constructor, so any property not assigned here keeps the
        /// constructor's default in the clone rather than this instance's value.
        /// </summary>
        public object Clone()
        {
            AlgoISSetting clone = new AlgoISSetting();
            clone.StartTime = StartTime;
            clone.EndTime = EndTime;
            clone.RelativeLimitPrice = RelativeLimitPrice;
            clone.LimitForm = LimitForm;
            clone.LimitAmount = LimitAmount;
            clone.LimitPrice = LimitPrice;
            clone.CompRef = CompRef;
            clone.TimeStep = TimeStep;
            clone.RoundingMethod = RoundingMethod;
            clone.Handicap = Handicap;
            clone.Handicap = Handicap;
            clone.OffsetAmount = OffsetAmount;

            clone.ProcessAfterRestart = ProcessAfterRestart;
            clone.WaitRiskDisgust = WaitRiskDisgust;
            clone.WithdrawalTime = WithdrawalTime;
            clone.ContinuousCommissionTime = ContinuousCommissionTime;
            clone.UnitCycleCommissionAmountLimit = UnitCycleCommissionAmountLimit;
          
            return clone;
        }

        /// <summary>
        /// This can change state: WithdrawalTime may be raised before any check runs. Container
        /// must be a QCControl, because its MessageBox reports every failure.
        /// </summary>
        public override bool Validate()
        {
            QCControl control = (QCControl)Container;
            // For one-sided or two-sided limits, the withdrawal threshold has a floor of 60. For
            // example, a value of 30 with BidOnly becomes 60, while 90 is left unchanged.
            if (Handicap == CommissionType.AskOnly || Handicap == CommissionType.BidOnly || Handicap == CommissionType.BothSides)
            {
                if (WithdrawalTime < 60)
                    WithdrawalTime = 60;
            }


            // Start and end are formatted with the shared time format and parsed as integers, so
            // they are ordered by number rather than compared as DateTime values.
            int startTime = int.Parse(StartTime.ToString(Strings.TimeFormat));
            int endTime = int.Parse(EndTime.ToString(Strings.TimeFormat));
            if (endTime <= startTime)
            {
                control.MessageBox.Show(Strings.ParameterStartEndTimeError, Strings.Tip, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            else
            {
                try
                {
                    // The current time goes through the same format and parse so it compares
                    // like-for-like with endTime. Validation fails once the end of the window has
                    // already passed.
                    int ti = int.Parse(DateTime.Now.ToString(Strings.TimeFormat));
                    if (ti > endTime)
                    {
                        control.MessageBox.Show(Strings.ParameterEndTimeError, Strings.Tip, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    // The effective start is the later of now and StartTime. The check fails if
                    // the span measured by Utility.GetSeconds up to EndTime is no longer than one
                    // slice for TimeStep. For example, a 60-second span against a 60-second slice
                    // fails.
                    DateTime dt0930 = new DateTime(1900, 1, 1, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    int timleintervalseconds = Utility.GetSeconds(StartTime < dt0930 ? dt0930 : StartTime, EndTime);
                    int slicseconds = Utility.GetSliceSetp(TimeStep);
                    if (timleintervalseconds <= slicseconds)
                    {
                        control.MessageBox.Show(Strings.AlgoParamSlicInteralError, Strings.Tip, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    control.MessageBox.Show(ex.Message, Strings.Tip, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            return true;
        }
    }
}
