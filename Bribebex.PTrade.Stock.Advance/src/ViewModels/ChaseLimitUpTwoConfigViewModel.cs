/*
 * Backs an editing dialog for a chase-limit-up strategy's settings, with each setting held as an
 * observable property through the base class's GetValue and SetValue. SetParameterValue copies a
 * ChaseLimitUpTwoParameter into these properties and multiplies its ratio fields by 100 so they
 * are edited as percentages. IsValid checks cross-field rules first, and only if all pass does it
 * divide those ratio properties by 100 before deferring to the base check. The constructors set
 * the time defaults and may load a custom parameter. UseTemplateCommand can reload the parameter
 * given at construction.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class ChaseLimitUpTwoConfigViewModel : ConfigDialog
    {
        /// <summary>
        /// Parameter passed to the constructor, kept so UseTemplateCommand can restore its values
        /// later.
        /// </summary>
        private IToolParameter Parameter { get; set; }

        /// <summary>
        /// 是否修改参数
        /// </summary>
        public bool IsModify
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsModify); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsModify, value); }
        }

        /// <summary>
        /// 是否使用参数模板
        /// </summary>
        public bool UseTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => UseTemplate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => UseTemplate, value); }
        }

        /// <summary>
        /// 最晚截止时间
        /// </summary>
        public int MaxTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => MaxTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MaxTime, value); }
        }

        /// <summary>
        /// 最早返回时间
        /// </summary>
        public int MinTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => MinTime); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => MinTime, value); }
        }

        /// <summary>
        /// A new list is built on every read. Each item is an anonymous object whose char Value is
        /// meant to match EntrustType and whose Key is the display text.
        /// </summary>
        public List<object> EntrustTypeList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The IGlobal resolved from IoC is cast to the concrete Global type, so it must be
                // that type or the cast throws InvalidCastException. With credit rights three
                // purchase kinds are offered; without them only '0' is offered.
                if (((Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<TradeApi.IGlobal>()).HasCreditRight)
                {
                    return new List<object>
                    {
                        new {Value = '0', Key = "现金购买"},
                        new {Value = '9', Key = "担保品买入"},
                        new {Value = '6', Key = "智能担保品买入"}
                    };
                }
                return new List<object> { new { Value = '0', Key = "现金购买" } };
            }
        }

        /// <summary>
        /// 金额类型
        /// </summary>
        public BalanceType BalanceType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => BalanceType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => BalanceType, value); }
        }

        /// <summary>
        /// 委托金额
        /// </summary>
        public double EntrustBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustBalance, value); }
        }

        /// <summary>
        /// 委托类型
        /// </summary>
        public char EntrustType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EntrustType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EntrustType, value); }
        }

        /// <summary>
        /// 资产比例
        /// </summary>
        public double AssetRatio
        {
            // Holds a percentage while the dialog is open. SetParameterValue multiplies the
            // model's fraction by 100 and IsValid divides it back, so a model value of 0.25 shows
            // as 25.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => AssetRatio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => AssetRatio, value); }
        }

        /// <summary>
        /// 可用金额比(百分比)
        /// </summary>
        public double EnableBalanceRatio
        {
            // Uses the same percentage scaling as AssetRatio, converted to and from the model's
            // fraction by SetParameterValue and IsValid.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => EnableBalanceRatio); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => EnableBalanceRatio, value); }
        }

        /// <summary>
        /// 涨停优先 上下比率
        /// </summary>
        public double UpDownPercent
        {
            // Scaled by 100 on load and divided by 100 in IsValid, so a model value of 0.02 is
            // edited as 2.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => UpDownPercent); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => UpDownPercent, value); }
        }

        /// <summary>
        /// 涨停超过指定时间(单位:秒)
        /// </summary>
        public int LimitUpTime { get { return GetValue(() => LimitUpTime); } set { SetValue(() => LimitUpTime, value); } }

        /// <summary>
        /// 主力卖单额比
        /// </summary>
        public double BusinessBalance { get { return GetValue(() => BusinessBalance); } set { SetValue(() => BusinessBalance, value); } }

        /// <summary>
        /// 最近5分钟涨幅
        /// </summary>
        public double ChangePctMin5 { get { return GetValue(() => ChangePctMin5); } set { SetValue(() => ChangePctMin5, value); } }

        /// <summary>
        /// 压盘档位
        /// </summary>
        public GearValueType GearValueType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => GearValueType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => GearValueType, value); }
        }

        /// <summary>
        /// 压盘档位
        /// </summary>
        public int GearValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => GearValue); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => GearValue, value); }
        }

        /// <summary>
        /// 压盘金额
        /// </summary>
        public double GearBalance { get { return GetValue(() => GearBalance); } set { SetValue(() => GearBalance, value); } }
        /// <summary>
        /// 发单间隔
        /// </summary>
        public int OfferOneAmountTime { get { return GetValue(() => OfferOneAmountTime); } set { SetValue(() => OfferOneAmountTime, value); } }

        /// <summary>
        /// 开始时间
        /// </summary>
        public int BeginTime { get { return GetValue(() => BeginTime); } set { SetValue(() => BeginTime, value); } }

        /// <summary>
        /// 结束时间
        /// </summary>
        public int EndTime { get { return GetValue(() => EndTime); } set { SetValue(() => EndTime, value); } }

        /// <summary>
        /// 参与集合竞价时段
        /// </summary>
        public bool EnableCallAuction { get { return GetValue(() => EnableCallAuction); } set { SetValue(() => EnableCallAuction, value); } }

        /// <summary>
        /// 涨停后撤单
        /// </summary>
        public bool CancelReachedUpPrice { get { return GetValue(() => CancelReachedUpPrice); } set { SetValue(() => CancelReachedUpPrice, value); } }

        /// <summary>
        /// 未成功发起重启
        /// </summary>
        public bool EnableRestart { get { return GetValue(() => EnableRestart); } set { SetValue(() => EnableRestart, value); } }

        /// <summary>
        /// 启动生效重启策略
        /// </summary>
        public bool InitializedAutoRestart { get { return GetValue(() => InitializedAutoRestart); } set { SetValue(() => InitializedAutoRestart, value); } }

        /// <summary>
        /// 总委托时间(秒)
        /// </summary>
        public int TotalAmountTime { get { return GetValue(() => TotalAmountTime); } set { SetValue(() => TotalAmountTime, value); } }

        /// <summary>
        /// 最后一次发单时间(秒)
        /// </summary>
        public int TailAmountTime { get { return GetValue(() => TailAmountTime); } set { SetValue(() => TailAmountTime, value); } }

        /// <summary>
        /// 委托率(百分比)
        /// </summary>
        public double AmountRate { get { return GetValue(() => AmountRate); } set { SetValue(() => AmountRate, value); } }

        /// <summary>
        /// 单标的委托笔数
        /// </summary>
        public int TickNo { get { return GetValue(() => TickNo); } set { SetValue(() => TickNo, value); } }


        /// <summary>
        /// 收盘委托比率
        /// </summary>
        public double ClosureRate { get { return GetValue(() => ClosureRate); } set { SetValue(() => ClosureRate, value); } }
        /// <summary>
        /// 收盘重复时间(秒)
        /// </summary>
        public int ClosureCircleTime { get { return GetValue(() => ClosureCircleTime); } set { SetValue(() => ClosureCircleTime, value); } }
        /// <summary>
        /// 收盘委托数量
        /// </summary>
        public int ClosureAmount { get { return GetValue(() => ClosureAmount); } set { SetValue(() => ClosureAmount, value); } }

        /// <summary>
        /// Copied from the model as is, with no percentage scaling, unlike ClosureRate.
        /// </summary>
        public double ClosureBalance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ClosureBalance); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ClosureBalance, value); }
        }

        public ClosureValueType ClosureValueType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => ClosureValueType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => ClosureValueType, value); }
        }

        /// <summary>
        /// The base constructor runs first, so these assignments replace any MaxTime or MinTime
        /// value set during base construction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChaseLimitUpTwoConfigViewModel(IToolParameter parameter, bool isReadOnly)
            : base(parameter, isReadOnly)
        {
            Parameter = parameter;
            MaxTime = 150000;
            MinTime = 90000;
        }

        /// <summary>
        /// Chaining to the first constructor stores Parameter and the time defaults before the
        /// flags below are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChaseLimitUpTwoConfigViewModel(IToolParameter parameter, bool isReadOnly, IToolParameter customParameter)
            : this(parameter, isReadOnly)
        {
            IsModify = true;
            UseTemplate = true;
            // With no custom parameter, UseTemplate stays true and the fields keep whatever values
            // they had. With one, its values are loaded and UseTemplate is cleared.
            if (customParameter != null)
            {
                UseTemplate = false;
                SetParameterValue(customParameter);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetParameterValue(IToolParameter parameter)
        {
            // Any other parameter type leaves every property unchanged, with no warning.
            if (parameter is ChaseLimitUpTwoParameter model)
            {
                BalanceType = model.BalanceType;
                EntrustBalance = model.EntrustBalance;
                EntrustType = model.EntrustType;
                // Ratio fields are stored as fractions in the model and multiplied by 100 for
                // editing, so 0.05 becomes 5. IsValid reverses this for the same six fields.
                AssetRatio = model.AssetRatio * 100;
                EnableBalanceRatio = model.EnableBalanceRatio * 100;
                UpDownPercent = model.UpDownPercent * 100;
                // LimitUpTime and BusinessBalance are copied unscaled, while ChangePctMin5 below
                // is scaled by 100.
                LimitUpTime = model.LimitUpTime;
                BusinessBalance = model.BusinessBalance;
                ChangePctMin5 = model.ChangePctMin5 * 100;
                GearValueType = model.GearValueType;
                GearValue = model.GearValue;
                GearBalance = model.GearBalance;
                OfferOneAmountTime = model.OfferOneAmountTime;
                BeginTime = model.BeginTime;
                EndTime = model.EndTime;
                EnableCallAuction = model.EnableCallAuction;
                CancelReachedUpPrice = model.CancelReachedUpPrice;
                EnableRestart = model.EnableRestart;
                InitializedAutoRestart = model.InitializedAutoRestart;
                TotalAmountTime = model.TotalAmountTime;
                TailAmountTime = model.TailAmountTime;
                // AmountRate and ClosureRate are among the six percentage fields that IsValid
                // later divides by 100.
                AmountRate = model.AmountRate * 100;
                TickNo = model.TickNo;
                ClosureRate = model.ClosureRate * 100;
                ClosureCircleTime = model.ClosureCircleTime;
                ClosureAmount = model.ClosureAmount;
                // ClosureValueType and ClosureBalance are copied without conversion.
                ClosureValueType = model.ClosureValueType;
                ClosureBalance = model.ClosureBalance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool IsValid()
        {
            // The checks run in this order, and the first failing one shows a warning and returns
            // false before any percentage field is converted. Equal times also fail, for example
            // BeginTime 93000 with EndTime 93000.
            if (BeginTime >= EndTime)
            {
                MessageBox.Warn("开始时间必须小于结束时间", "参数设置");
                return false;
            }
            // A TailAmountTime of 0 skips this rule. For example, Total 30 with Tail 30 fails,
            // while Total 0 with Tail 0 passes.
            if (TotalAmountTime <= TailAmountTime && TailAmountTime != 0)
            {
                MessageBox.Warn("总委托时间必须大于最后一次发单时间", "参数设置");
                return false;
            }
            // Only an exact zero is rejected here; other TickNo values pass this check.
            if (TickNo == 0)
            {
                MessageBox.Warn("单标的委托笔数不能为0", "参数设置");
                return false;
            }
            // Only the amount field that matches the chosen BalanceType must be non-zero, so a
            // zero AssetRatio is accepted when BalanceType is Balance.
            if (BalanceType == BalanceType.Balance && EntrustBalance == 0)
            {
                MessageBox.Warn("委托金额不能为0", "参数设置");
                return false;
            }
            if (BalanceType == BalanceType.EnableBalanceRatio && EnableBalanceRatio == 0)
            {
                MessageBox.Warn("可用金额比不能为0", "参数设置");
                return false;
            }
            if (BalanceType == BalanceType.AssetRatio && AssetRatio == 0)
            {
                MessageBox.Warn("资产比例不能为0", "参数设置");
                return false;
            }
            // Reached only when every check above passes. The properties themselves are changed
            // back to model fractions before base.IsValid runs, so AmountRate 80 becomes 0.8.
            AssetRatio /= 100;
            EnableBalanceRatio /= 100;
            UpDownPercent /= 100;
            ChangePctMin5 /= 100;
            AmountRate /= 100;
            ClosureRate /= 100;
            // The final result comes from the base validation, which runs after the conversion
            // above.
            return base.IsValid();
        }

        /// <summary>
        /// The getter returns a new DelegateCommand on each read.
        /// </summary>
        public ICommand UseTemplateCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DelegateCommand(() =>
                {
                    // When UseTemplate is false the command does nothing. When it is true, values
                    // from the constructor's Parameter overwrite any edits made so far in the
                    // dialog.
                    if (UseTemplate)
                    {
                        SetParameterValue(Parameter);
                    }
                });
            }
        }
    }
}
