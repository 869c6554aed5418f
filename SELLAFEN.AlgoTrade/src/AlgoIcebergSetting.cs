/*
 * Holds the settings of an iceberg-style algorithm order. Each value is read and written through
 * the base class's GetValue and SetValue, except NeedStop, which uses a plain field. The
 * constructor fills in defaults, and Clone copies each named property onto a fresh instance.
 * Validate checks the time window and a user-set target price before the settings are accepted. It
 * warns through the container's message box on the first check that fails.
 */
using System;

namespace SELLAFEN.AlgoTrade
{
    public class AlgoIcebergSetting : AlgoSettingBase, ICloneable
    {
        public AlgoIcebergSetting()
        {
            // Only the time of day matters in these dates, because Validate compares them as
            // HHmmss numbers and so ignores the 1900-01-01 date part. The defaults give a window
            // from 09:30:00 to 14:59:00.
            StartTime = new DateTime(1900, 1, 1, 9, 30, 0);
            EndTime = new DateTime(1900, 1, 1, 14, 59, 0);
            RelativeLimitPrice = RelativeLimitPriceType.Customized;
            LimitForm = LimitFormType.Percentage;
            CompRef = CompRefType.Seller1Prize;
            ProcessAfterRestart = ProcessType.Continue;
            ContinuousCommissionTime = 10;
            OpenAmount = 50;
            RelativeAim = RelativeAimType.Buyer5Mouth;
            Unit = LimitFormType.Unit;
            NeedStop = false;
            // The default list offers one reference choice, which matches the CompRef default set
            // above.
            CompRefList = new System.Collections.Generic.List<CompRefInfo>()
            {
                new CompRefInfo(){ Key=CompRefType.Seller1Prize, Value="卖一价"}
            };
        }
        /// <summary>
        /// 开仓数量
        /// </summary>
        public int OpenAmount
        {
            get { return GetValue(() => OpenAmount); }
            set { SetValue(() => OpenAmount, value); }
        }
        /// <summary>
        /// 目标价
        /// </summary>
        public double? PurposePrice
        {
            get { return GetValue(() => PurposePrice); }
            set { SetValue(() => PurposePrice, value); }
        }
        /// <summary>
        /// RelativeAimType
        /// </summary>
        public RelativeAimType RelativeAim
        {
            get { return GetValue(() => RelativeAim); }
            set { SetValue(() => RelativeAim, value); }
        }
        /// <summary>
        /// LimitFormType
        /// </summary>
        public LimitFormType Unit
        {
            get { return GetValue(() => Unit); }
            set { SetValue(() => Unit, value); }
        }
        /// <summary>
        /// 提交偏移量
        /// </summary>
        public double OffsetAmount
        {
            get { return GetValue(() => OffsetAmount); }
            set { SetValue(() => OffsetAmount, value); }
        }
        /// <summary>
        /// ProcessType 进程重启后
        /// </summary>
        public ProcessType ProcessAfterRestart
        {
            get { return GetValue(() => ProcessAfterRestart); }
            set { SetValue(() => ProcessAfterRestart, value); }
        }
        /// <summary>
        /// 单位周期报单量上限
        /// </summary>
        public int? UnitCycleCommissionAmountLimit
        {
            get { return GetValue(() => UnitCycleCommissionAmountLimit); }
            set { SetValue(() => UnitCycleCommissionAmountLimit, value); }
        }
        /// <summary>
        /// 连续报单时间
        /// </summary>
        public int ContinuousCommissionTime
        {
            get { return GetValue(() => ContinuousCommissionTime); }
            set { SetValue(() => ContinuousCommissionTime, value); }
        }
        /// <summary>
        /// 挂暂停单时间
        /// </summary>
        public DateTime SuspendTime
        {
            get { return GetValue(() => SuspendTime); }
            set { SetValue(() => SuspendTime, value); }
        }

        /// <summary>
        /// Backing field for NeedStop, which unlike the other properties bypasses GetValue and
        /// SetValue.
        /// </summary>
        bool needStop;
        /// <summary>
        /// 是否要挂暂停单
        /// </summary>
        public bool NeedStop
        {
            get { return needStop; }
            set { needStop = value; }
        }
        #region ICloneable 成员

        /// <summary>
        /// The copy starts from a new instance, so any field not set below keeps the constructor
        /// default. NeedStop, SuspendTime and CompRefList are copied from this object as well.
        /// </summary>
        public object Clone()
        {
            // Building from the constructor first means the defaults, including a new CompRefList,
            // exist before the assignments below overwrite them.
            AlgoIcebergSetting res = new AlgoIcebergSetting();
            res.StartTime = this.StartTime;
            res.EndTime = this.EndTime;
            res.RelativeLimitPrice = this.RelativeLimitPrice;
            res.LimitForm = this.LimitForm;
            res.LimitAmount = this.LimitAmount;
            res.LimitPrice = this.LimitPrice;
            res.CompRef = this.CompRef;
            res.OffsetAmount = this.OffsetAmount;
            res.OpenAmount = this.OpenAmount;
            res.PurposePrice = this.PurposePrice;
            res.RelativeAim = this.RelativeAim;
            res.Unit = this.Unit;
            res.ProcessAfterRestart = this.ProcessAfterRestart;
            res.UnitCycleCommissionAmountLimit = this.UnitCycleCommissionAmountLimit;
            res.ContinuousCommissionTime = this.ContinuousCommissionTime;
            res.NeedStop = this.NeedStop;
            res.SuspendTime = this.SuspendTime;
            res.CompRefList = this.CompRefList;

            // Returned as object because ICloneable requires it, so callers cast the result back
            // to AlgoIcebergSetting.
            return res;
        }

        #endregion

        public override bool Validate()
        {
            // This is a direct cast, so a Container of another type throws InvalidCastException. A
            // null Container fails only when a check below needs to show a message.
            var control = (QCControl)Container;
            // Times are turned into integers so that they compare in clock order; for example,
            // 09:30:00 becomes 93000 and 14:59:00 becomes 145900.
            var startTime = int.Parse(StartTime.ToString("HHmmss"));
            var endTime = int.Parse(EndTime.ToString("HHmmss"));
            // Equal start and end times are rejected too, so the window must span at least one
            // second.
            if (endTime <= startTime)
            {
                // Each check returns false right after its warning, so at most one message is
                // shown per call.
                control.MessageBox.Show("平仓结束时间必须大于平仓开始时间！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            // The current time uses the same HHmmss encoding, so only today's clock time counts,
            // and an end time equal to now still passes.
            var timeNow = int.Parse(DateTime.Now.ToString("HHmmss"));
            if (timeNow > endTime)
            {
                control.MessageBox.Show("平仓结束时间必须大于当前时间！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            // A null, zero or negative target price is rejected only when RelativeAim is UserPrize.
            // Other aim types never read PurposePrice here.
            if ((PurposePrice == null || PurposePrice <= 0) && RelativeAim == RelativeAimType.UserPrize)
            {
                control.MessageBox.Show("自定义价格必须大于0！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return false;
            }
            // Reached only when all three checks pass.
            return true;
        }
    }
}
