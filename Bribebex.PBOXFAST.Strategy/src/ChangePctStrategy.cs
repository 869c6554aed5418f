/*
 * Decides, per quote snapshot, whether a trade trigger fires and describes that rule as text.
 * Verify first requires the current time of day to fall inside the StartTime–EndTime window. It
 * then ORs three tests: the change-percent test (single or two-condition form), last price at or
 * above the up limit, and last price at or below the down limit. Each change value is held both as
 * a fraction and as a percent, and the paired setters write each other so both stay in step.
 * Initialize sets defaults and chooses which field of each pair is shown, ToString renders the
 * same conditions Verify checks, and Clone copies the settings.
 */
using QUABERIX.Common.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text;

namespace Bribebex.PBOXFAST.Strategy
{
    public class ChangePctStrategy : Strategy
    {
        [DisplayName("开始时间")]
        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        public DateTime StartTime { get; set; }

        [DisplayFormat(DataFormatString = "HH:mm:ss")]
        [DisplayName("结束时间")]
        public DateTime EndTime { get; set; }

        [DisplayName("涨跌幅")]
        public bool IsChangePct { get; set; }

        [DisplayName("单条件")]
        [Category("IsChangePct")]
        [Tooltip("行情的涨跌幅与设置的涨跌幅进行比较。")]
        public bool IsSingleValid
        {
            get { return GetValue(() => IsSingleValid); }
            // Setting this flag writes the opposite value to IsMultiValid, and IsMultiValid's
            // setter does the same in reverse, so after either set the two flags are opposite and
            // Verify and ToString take exactly one of their change-percent branches.
            set { SetValue(() => IsSingleValid, value, () => { IsMultiValid = !value; }); }
        }

        [DisplayName("价格条件")]
        [Category("IsChangePct")]
        public TriggerOperator TriggerOperator { get; set; }
        
        [VisibilityParameter("IsChangePctVisible")]
        public bool IsChangePctVisible { get; set; }

        [DisplayName("涨跌幅")]
        [Category("IsChangePct")]
        [DisplayFormat(DataFormatString = "P2")]
        [Visibility("IsChangePctVisible")]
        public double ChangePct
        {
            get { return GetValue(() => ChangePct); }
            // ChangePct is a fraction: setting 0.05 writes ChangePctPercent as 5. The percent
            // setter then computes 5 / 100 = 0.05, finds it equal to ChangePct and writes nothing
            // further.
            set { SetValue(() => ChangePct, value, () => { ChangePctPercent = value * 100; }); }
        }
        
        [VisibilityParameter("IsChangePctPercentVisible")]
        public bool IsChangePctPercentVisible { get; set; }

        [DisplayName("涨跌幅(%)")]
        [Category("IsChangePct")]
        [DisplayFormat(DataFormatString = "N2")]
        [Visibility("IsChangePctPercentVisible")]
        public double ChangePctPercent
        {
            get { return GetValue(() => ChangePctPercent); }
            set { SetValue(() => ChangePctPercent, value, () =>
            {
                // The fraction is written back whenever it differs, so entering 0 here sets
                // ChangePct to 0.
                if (!DoubleHelper.DoubleEquals(value / 100, ChangePct))
                {
                    // Entering 3 in the percent field stores 0.03 here, which in turn writes 3
                    // back to the percent field through the ChangePct callback.
                    ChangePct = value / 100;
                }
            }); }
        }

        [DisplayName("多条件")]
        [Category("IsChangePct")]
        [Tooltip("行情的涨跌幅与设置的涨跌幅区间进行比较，多条件是并且的关系。")]
        public bool IsMultiValid
        {
            get { return GetValue(() => IsMultiValid); }
            set { SetValue(() => IsMultiValid, value, () => { IsSingleValid = !value; }); }
        }

        [DisplayName("价格条件1")]
        [Category("IsChangePct")]
        public TriggerOperator MultiOneTriggerOperator { get; set; }

        [VisibilityParameter("IsMultiOneChangePctVisible")]
        public bool IsMultiOneChangePctVisible { get; set; }

        [DisplayName("涨跌幅1")]
        [Category("IsChangePct")]
        [DisplayFormat(DataFormatString = "P2")]
        [Visibility("IsMultiOneChangePctVisible")]
        public double MultiOneChangePct
        {
            get { return GetValue(() => MultiOneChangePct); }
            set { SetValue(() => MultiOneChangePct, value, () => { MultiOneChangePctPercent = value * 100; }); }
        }

        [VisibilityParameter("IsMultiOneChangePctPercentVisible")]
        public bool IsMultiOneChangePctPercentVisible { get; set; }

        [DisplayName("涨跌幅1(%)")]
        [Category("IsChangePct")]
        [DisplayFormat(DataFormatString = "N2")]
        [Visibility("IsMultiOneChangePctPercentVisible")]
        public double MultiOneChangePctPercent
        {
            get { return GetValue(() => MultiOneChangePctPercent); }
            set { SetValue(() => MultiOneChangePctPercent, value, () =>
            {
                // As with ChangePctPercent, a zero here sets MultiOneChangePct to 0.
                if (!DoubleHelper.DoubleEquals(value / 100, MultiOneChangePct))
                {
                    // Setting 2.5 stores 0.025 as the fraction used by the first condition of the
                    // two-condition check.
                    MultiOneChangePct = value / 100;
                }
            }); }
        }

        [DisplayName("价格条件2")]
        [Category("IsChangePct")]
        public TriggerOperator MultiTwoTriggerOperator { get; set; }

        [VisibilityParameter("IsMultiTwoChangePctVisible")]
        public bool IsMultiTwoChangePctVisible { get; set; }

        [DisplayName("涨跌幅2")]
        [Category("IsChangePct")]
        [DisplayFormat(DataFormatString = "P2")]
        [Visibility("IsMultiTwoChangePctVisible")]
        public double MultiTwoChangePct
        {
            get { return GetValue(() => MultiTwoChangePct); }
            set { SetValue(() => MultiTwoChangePct, value, () => { MultiTwoChangePctPercent = value * 100; }); }
        }

        [VisibilityParameter("IsMultiTwoChangePctPercentVisible")]
        public bool IsMultiTwoChangePctPercentVisible { get; set; }

        [DisplayName("涨跌幅2(%)")]
        [Category("IsChangePct")]
        [DisplayFormat(DataFormatString = "N2")]
        [Visibility("IsMultiTwoChangePctPercentVisible")]
        public double MultiTwoChangePctPercent
        {
            get { return GetValue(() => MultiTwoChangePctPercent); }
            set { SetValue(() => MultiTwoChangePctPercent, value, () =>
            {
                // As with ChangePctPercent, a zero here sets MultiTwoChangePct to 0.
                if (!DoubleHelper.DoubleEquals(value / 100, MultiTwoChangePct))
                {
                    // Setting -1 stores -0.01 as the fraction used by the second condition of the
                    // two-condition check.
                    MultiTwoChangePct = value / 100;
                }
            }); }
        }

        [DisplayName("涨停价")]
        [Tooltip("最新价大于等于涨停价则触发。")]
        public bool IsUpPrice { get; set; }

        [DisplayName("跌停价")]
        [Tooltip("最新价小于等于跌停价则触发。")]
        public bool IsDownPrice { get; set; }

        protected override void Initialize()
        {
            AllowActionType = ActionType.Trade;
            // Only the time of day is used later, in Verify and ToString, so the date part of the
            // parsed values does not matter.
            StartTime = DateTime.ParseExact("09:30:00", "HH:mm:ss", CultureInfo.CurrentCulture);
            EndTime = DateTime.ParseExact("15:00:00", "HH:mm:ss", CultureInfo.CurrentCulture);
            // The defaults turn on the single-condition change check, so a new strategy starts
            // with IsMultiValid false through the IsSingleValid setter.
            IsChangePct = true;
            IsSingleValid = true;
            // The default-percent setting picks which field of each pair is shown. When it is set, the
            // fraction field is shown with P2 formatting. Otherwise the N2 percent field is shown.
            // Both fields hold the same value.
            if (SettingService.Read<bool>(Constant.IS_ENABLE_DEFAULT_PERCENT))
            {
                IsChangePctVisible = true;
                IsChangePctPercentVisible = false;
                IsMultiOneChangePctVisible = true;
                IsMultiOneChangePctPercentVisible = false;
                IsMultiTwoChangePctVisible = true;
                IsMultiTwoChangePctPercentVisible = false;
            }
            else
            {
                IsChangePctVisible = false;
                IsChangePctPercentVisible = true;
                IsMultiOneChangePctVisible = false;
                IsMultiOneChangePctPercentVisible = true;
                IsMultiTwoChangePctVisible = false;
                IsMultiTwoChangePctPercentVisible = true;
            }
        }

        public override bool Verify(QuoteSnapshot snapshot, NodeType nodeType)
        {
            // Times are compared as HHmmss integers, so 09:30:00 becomes 93000 and 15:00:00
            // becomes 150000, and 14:05:10 (140510) lies inside that window. Both bounds are
            // inclusive. If StartTime is later than EndTime, no time of day passes.
            int now = int.Parse(DateTime.Now.ToString("HHmmss"));
            int start = int.Parse(StartTime.ToString("HHmmss"));
            int end = int.Parse(EndTime.ToString("HHmmss"));
            if (now < start || now > end)
            {
                return false;
            }

            bool res = false;
            // If the change check is enabled but neither single nor multi is set, res stays false
            // here and only the limit-price checks can fire.
            if (IsChangePct)
            {
                if (IsSingleValid)
                {
                    res = Get(TriggerOperator, snapshot, ChangePct);
                }
                else if (IsMultiValid)
                {
                    // Both conditions must hold. For example, above 2% and at most 5% together
                    // define a range.
                    res = (Get(MultiOneTriggerOperator, snapshot, MultiOneChangePct))
                        && (Get(MultiTwoTriggerOperator, snapshot, MultiTwoChangePct));
                }
            }

            // The three tests are OR-ed. A change-percent match returns at once, and the
            // limit-price tests run only when it fails.
            if (res)
            {
                return res;
            }

            // A limit price of zero or less skips this test, so a snapshot without an up limit
            // cannot trigger here.
            if (IsUpPrice && snapshot.UpPrice > 0)
            {
                res = snapshot.LastPrice >= snapshot.UpPrice;
            }

            if (res)
            {
                return res;
            }

            // The same rule applies to the down limit: zero or less skips the test, and res stays
            // false.
            if (IsDownPrice && snapshot.DownPrice > 0)
            {
                res = snapshot.LastPrice <= snapshot.DownPrice;
            }

            return res;
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendFormat(" 开始时间：{0}，结束时间：{1}。", StartTime.ToString("HH:mm:ss"), EndTime.ToString("HH:mm:ss"));
            // Records the length after the time text, so a limit-price clause is prefixed with 或者
            // only when some condition text has already been appended.
            int conditionStart = result.Length;
            if (IsChangePct)
            {
                if (IsSingleValid)
                {
                    // The fraction is printed with P2, so 0.05 shows as 5.00% whatever field the
                    // editor displays.
                    result.AppendFormat(" 涨跌幅：{0}{1:P2}。", EnumHelper.GetDescription(TriggerOperator), ChangePct);
                }
                else if (IsMultiValid)
                {
                    result.AppendFormat(" 涨跌幅：{0}{1:P2}，并且{2}{3:P2}。", EnumHelper.GetDescription(MultiOneTriggerOperator), MultiOneChangePct, EnumHelper.GetDescription(MultiTwoTriggerOperator), MultiTwoChangePct);
                }
            }

            if (IsUpPrice)
            {
                // With the change condition present this clause reads 或者大于等于涨停价. If it is the
                // first condition, no prefix is added.
                result.AppendFormat("{0}大于等于涨停价。", result.Length > conditionStart ? "或者" : "");
            }

            if (IsDownPrice)
            {
                result.AppendFormat("{0}小于等于跌停价。", result.Length > conditionStart ? "或者" : "");
            }

            return result.ToString();
        }
        
        public override object Clone()
        {
            // The visibility flags and percent fields are not assigned here. The percent fields
            // are filled through the ChangePct setters' callbacks, and assigning IsMultiValid
            // after IsSingleValid leaves both flags as in the source.
            return new ChangePctStrategy
            {
                ExchangeType = this.ExchangeType,
                StockType = this.StockType,
                NodeType = this.NodeType,
                StartTime = this.StartTime,
                EndTime = this.EndTime,
                IsChangePct = this.IsChangePct,
                IsSingleValid = this.IsSingleValid,
                TriggerOperator = this.TriggerOperator,
                ChangePct = this.ChangePct,
                IsMultiValid = this.IsMultiValid,
                MultiOneTriggerOperator = this.MultiOneTriggerOperator,
                MultiOneChangePct = this.MultiOneChangePct,
                MultiTwoTriggerOperator = this.MultiTwoTriggerOperator,
                MultiTwoChangePct = this.MultiTwoChangePct,
                IsUpPrice = this.IsUpPrice,
                IsDownPrice = this.IsDownPrice
            };
        }

        /// <summary>
        /// Compares the snapshot's change against the configured fraction scaled by 100. The
        /// snapshot value is therefore expected in percent units: a setting of 0.05 becomes 5, and
        /// a snapshot of 5.2 passes Great.
        /// </summary>
        private bool Get(TriggerOperator type, QuoteSnapshot snapshot, double value)
        {
            bool res = false;
            // An operator without a case here leaves res false, so that condition never matches.
            switch (type)
            {
                case TriggerOperator.Great:
                    res = DoubleHelper.DoubleGreaterThan((double) snapshot.ChangePct, value * 100);
                    break;
                case TriggerOperator.GreatEqual:
                    res = DoubleHelper.DoubleGreaterThanEquals((double) snapshot.ChangePct, value * 100);
                    break;
                case TriggerOperator.Less:
                    res = DoubleHelper.DoubleLessThan((double) snapshot.ChangePct, value * 100);
                    break;
                case TriggerOperator.LessEqual:
                    res = DoubleHelper.DoubleLessThanEquals((double) snapshot.ChangePct, value * 100);
                    break;
                case TriggerOperator.Equal:
                    // Equal goes through DoubleHelper.DoubleEquals, like the other comparisons,
                    // instead of the == operator on doubles.
                    res = DoubleHelper.DoubleEquals((double) snapshot.ChangePct, value * 100);
                    break;
            }

            return res;
        }
    }
}
