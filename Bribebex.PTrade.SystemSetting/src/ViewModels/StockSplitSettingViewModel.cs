/*
 * Backs a settings page for how orders are split into smaller orders, with separate parameters for
 * normal, balance and option orders, plus a shared split top limit and default split types. The
 * constructor records whether balance splitting is enabled. OnOpened loads every value from
 * SettingService and may change a stored balance-type default to None. Validate checks the
 * parameter pairs and the top limit, and stops at the first failure after showing an error box.
 * SaveConfig writes the values back, and it does not check them itself, so only Validate guards
 * against bad pairs.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// MEF exports the class under this contract name as an IConfigPlugin. NonShared means each
    /// import builds a new instance, so the constructor's balance-split lookup runs again for every
    /// instance.
    /// </summary>
    [Export("StockSplitSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockSplitSettingViewModel : ConfigPlugin
    {
        /// <summary>
        /// 是否启用平衡拆分
        /// </summary>
        public bool IsEnableBalanceSplit
        {
            // Each property reads and writes through the base class's GetValue/SetValue, keyed by
            // the property expression, and has no backing field here. Every property below uses
            // the same pattern.
            get { return GetValue(() => IsEnableBalanceSplit); }
            set { SetValue(() => IsEnableBalanceSplit, value); }
        }

        /// <summary>
        ///设置普通下单的等量拆分减少数量最大值
        /// </summary>
        public int QuantityDeclineMaxAmount
        {
            get { return GetValue(() => QuantityDeclineMaxAmount); }
            set { SetValue(() => QuantityDeclineMaxAmount, value); }
        }

        /// <summary>
        ///设置普通下单的等量拆分减少数量 步长
        /// </summary>
        public int QuantityDeclineStep
        {
            get { return GetValue(() => QuantityDeclineStep); }
            set { SetValue(() => QuantityDeclineStep, value); }
        }

        /// <summary>
        ///设置普通下单的随机拆分最大值
        /// </summary>
        public int RandomMaxAmount
        {
            get { return GetValue(() => RandomMaxAmount); }
            set { SetValue(() => RandomMaxAmount, value); }
        }

        /// <summary>
        ///设置普通下单的随机拆分最小值
        /// </summary>
        public int RandomMinAmount
        {
            get { return GetValue(() => RandomMinAmount); }
            set { SetValue(() => RandomMinAmount, value); }
        }

        /// <summary>
        ///普通下单的固定数量最大值
        /// </summary>
        public int FixedQuantityMaxAmount
        {
            get { return GetValue(() => FixedQuantityMaxAmount); }
            set { SetValue(() => FixedQuantityMaxAmount, value); }
        }

        /// <summary>
        ///设置平衡下单的等量拆分减少数量最大值
        /// </summary>
        public int QuantityDeclineMaxBalance
        {
            get { return GetValue(() => QuantityDeclineMaxBalance); }
            set { SetValue(() => QuantityDeclineMaxBalance, value); }
        }

        /// <summary>
        ///设置平衡下单的等量拆分减少数量 步长
        /// </summary>
        public int QuantityDeclineBalanceStep
        {
            get { return GetValue(() => QuantityDeclineBalanceStep); }
            set { SetValue(() => QuantityDeclineBalanceStep, value); }
        }

        /// <summary>
        ///设置平衡下单的随机拆分最大值
        /// </summary>
        public int RandomMaxBalance
        {
            get { return GetValue(() => RandomMaxBalance); }
            set { SetValue(() => RandomMaxBalance, value); }
        }

        /// <summary>
        ///设置平衡下单的随机拆分最小值
        /// </summary>
        public int RandomMinBalance
        {
            get { return GetValue(() => RandomMinBalance); }
            set { SetValue(() => RandomMinBalance, value); }
        }

        /// <summary>
        ///平衡下单的固定数量最大值
        /// </summary>
        public int FixedQuantityMaxBalance
        {
            get { return GetValue(() => FixedQuantityMaxBalance); }
            set { SetValue(() => FixedQuantityMaxBalance, value); }
        }

        /// <summary>
        ///设置期权下单的等量拆分减少数量最大值
        /// </summary>
        public int OptionQuantityDeclineMaxAmount
        {
            get { return GetValue(() => OptionQuantityDeclineMaxAmount); }
            set { SetValue(() => OptionQuantityDeclineMaxAmount, value); }
        }

        /// <summary>
        ///设置期权下单的等量拆分减少数量 步长
        /// </summary>
        public int OptionQuantityDeclineStep
        {
            get { return GetValue(() => OptionQuantityDeclineStep); }
            set { SetValue(() => OptionQuantityDeclineStep, value); }
        }

        /// <summary>
        ///设置期权下单的随机拆分最大值
        /// </summary>
        public int OptionRandomMaxAmount
        {
            get { return GetValue(() => OptionRandomMaxAmount); }
            set { SetValue(() => OptionRandomMaxAmount, value); }
        }

        /// <summary>
        ///设置期权下单的随机拆分最小值
        /// </summary>
        public int OptionRandomMinAmount
        {
            get { return GetValue(() => OptionRandomMinAmount); }
            set { SetValue(() => OptionRandomMinAmount, value); }
        }

        /// <summary>
        ///期权下单的固定数量最大值
        /// </summary>
        public int OptionFixedQuantityMaxAmount
        {
            get { return GetValue(() => OptionFixedQuantityMaxAmount); }
            set { SetValue(() => OptionFixedQuantityMaxAmount, value); }
        }


        /// <summary>
        ///拆分顶部限制
        /// </summary>
        public int SplitTopLimit
        {
            get { return GetValue(() => SplitTopLimit); }
            set { SetValue(() => SplitTopLimit, value); }
        }

        /// <summary>
        ///默认拆分类型
        /// </summary>
        public SplitTypeEnum DefaultSplitType
        {
            get { return GetValue(() => DefaultSplitType); }
            set { SetValue(() => DefaultSplitType, value); }
        }

        /// <summary>
        /// The default split type for option orders. OnOpened never lets it be a balance type.
        /// </summary>
        public SplitTypeEnum DefaultOptionSplitType
        {
            get { return GetValue(() => DefaultOptionSplitType); }
            set { SetValue(() => DefaultOptionSplitType, value); }
        }

        /// <summary>
        /// The balance-split flag is read once here and not again in OnOpened. Both the
        /// default-type downgrade and the balance checks in Validate depend on this captured value.
        /// </summary>
        public StockSplitSettingViewModel()
        {
            IsEnableBalanceSplit = TradeHelper.IsEnableBalanceSplit();
        }

        public override void OnOpened()
        {
            // Each numeric setting is read as an int under its own key, with no range checks at
            // load time. Out-of-range pairs are only reported later by Validate.
            QuantityDeclineMaxAmount = SettingService.Read<int>(Constant.QUANTITYDECLINE_MAX_AMOUNT);
            QuantityDeclineStep = SettingService.Read<int>(Constant.QUANTITYDECLINE_STEP);
            RandomMaxAmount = SettingService.Read<int>(Constant.RANDOM_MAX_AMOUNT);
            RandomMinAmount = SettingService.Read<int>(Constant.RANDOM_MIN_AMOUNT);
            FixedQuantityMaxAmount = SettingService.Read<int>(Constant.FIXEDQUANTITY_MAX_AMOUNT);
            QuantityDeclineMaxBalance = SettingService.Read<int>(Constant.QUANTITYDECLINE_MAX_BALANCE);
            QuantityDeclineBalanceStep = SettingService.Read<int>(Constant.QUANTITYDECLINE_BALANCE_STEP);
            RandomMaxBalance = SettingService.Read<int>(Constant.RANDOM_MAX_BALANCE);
            RandomMinBalance = SettingService.Read<int>(Constant.RANDOM_MIN_BALANCE);
            FixedQuantityMaxBalance = SettingService.Read<int>(Constant.FIXEDQUANTITY_MAX_BALANCE);
            OptionQuantityDeclineMaxAmount = SettingService.Read<int>(Constant.OPTION_QUANTITYDECLINE_MAX_AMOUNT);
            OptionQuantityDeclineStep = SettingService.Read<int>(Constant.OPTION_QUANTITYDECLINE_STEP);
            OptionRandomMaxAmount = SettingService.Read<int>(Constant.OPTION_RANDOM_MAX_AMOUNT);
            OptionRandomMinAmount = SettingService.Read<int>(Constant.OPTION_RANDOM_MIN_AMOUNT);
            OptionFixedQuantityMaxAmount = SettingService.Read<int>(Constant.OPTION_FIXEDQUANTITY_MAX_AMOUNT);
            SplitTopLimit = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);

            // The stored default is an int cast to SplitTypeEnum. A balance type is kept only when
            // the run mode is not Joint and balance splitting is enabled. For example, a stored
            // balance type under RunMode.Joint shows as None. SaveConfig then writes None back,
            // replacing the stored value.
            var defaultSplitType = (SplitTypeEnum)SettingService.Read<int>(Constant.DEFAULT_SPLIT_TYPE);
            if (TradeHelper.IsBalanceSplit(defaultSplitType))
            {
                if (Global.RunMode == RunMode.Joint || !IsEnableBalanceSplit)
                {
                    defaultSplitType = SplitTypeEnum.None;
                }
            }
            DefaultSplitType = defaultSplitType;

            // The option default is read through the two-key Read overload, passing the general
            // and the option default keys together.
            var defaultOptionSplitType = (SplitTypeEnum)SettingService.Read<int>(Constant.DEFAULT_SPLIT_TYPE, Constant.DEFAULT_OPTION_SPLIT_TYPE);
            // Any balance type for options becomes None, whatever the run mode or the balance
            // flag.
            if (TradeHelper.IsBalanceSplit(defaultOptionSplitType))
            {
                defaultOptionSplitType = SplitTypeEnum.None;
            }
            DefaultOptionSplitType = defaultOptionSplitType;

        }
        /// <summary>
        /// 验证通过，返回True
        /// </summary>
        public override bool Validate()
        {
            // A step equal to the maximum passes: step 5 with a max of 5 is accepted, and step 6
            // is rejected.
            if (QuantityDeclineStep > QuantityDeclineMaxAmount)
            {
                MessageBox.Error("【普通1】等量拆分减少数量最大值 必须大于 等于等量拆分增量 ", "提示");
                return false;
            }
            // Equal bounds fail here: min 10 with max 10 is rejected, so the random range must
            // hold at least two values.
            if (RandomMinAmount >= RandomMaxAmount)
            {
                MessageBox.Error("【普通2】随机拆分数量最小值 必须小于 最大值 ", "提示");
                return false;
            }
            // The balance pair checks run only when balance splitting is enabled. With it off, the
            // balance values are not checked, yet SaveConfig still writes them.
            if (IsEnableBalanceSplit)
            {
                if (QuantityDeclineBalanceStep > QuantityDeclineMaxBalance)
                {
                    MessageBox.Error("【平衡1】平衡等量拆分减少数量最大值 必须大于 等于等量拆分增量", "提示");
                    return false;
                }
                if (RandomMinBalance >= RandomMaxBalance)
                {
                    MessageBox.Error("【平衡2】平衡随机拆分数量最小值 必须小于 最大值 ", "提示");
                    return false;
                }
            }
            // The option pairs follow the same rules as the normal ones: a step may equal its max,
            // and the random min must be strictly below the random max.
            if (OptionQuantityDeclineStep > OptionQuantityDeclineMaxAmount)
            {
                MessageBox.Error("【期权1】期权等量拆分减少数量最大值 必须大于 等于等量拆分增量 ", "提示");
                return false;
            }
            if (OptionRandomMinAmount >= OptionRandomMaxAmount)
            {
                MessageBox.Error("【期权2】期权随机拆分数量最小值 必须小于 最大值 ", "提示");
                return false;
            }
            // Only an upper bound is checked: 100 passes and 101 fails. The fixed-quantity
            // maximums are not checked anywhere in Validate.
            if (SplitTopLimit > 100)
            {
                MessageBox.Error("拆分顶部限制 不得大于100", "提示");
                return false;
            }
            // Reached only when every earlier check passed. The checks run in a fixed order, and
            // only the first failure's message is shown.
            return true;
        }
        /// <summary>
        /// 保存Config
        /// </summary>
        public override void SaveConfig()
        {
            // Numeric settings are saved as their int ToString text, matching the Read<int> calls
            // in OnOpened that load them back.
            SettingService.Save(Constant.QUANTITYDECLINE_MAX_AMOUNT, QuantityDeclineMaxAmount.ToString());
            SettingService.Save(Constant.QUANTITYDECLINE_STEP, QuantityDeclineStep.ToString());

            SettingService.Save(Constant.RANDOM_MAX_AMOUNT, RandomMaxAmount.ToString());
            SettingService.Save(Constant.RANDOM_MIN_AMOUNT, RandomMinAmount.ToString());

            SettingService.Save(Constant.FIXEDQUANTITY_MAX_AMOUNT, FixedQuantityMaxAmount.ToString());


            // The balance values are saved whether or not balance splitting is enabled, so they
            // keep whatever the page holds.
            SettingService.Save(Constant.QUANTITYDECLINE_MAX_BALANCE, QuantityDeclineMaxBalance.ToString());
            SettingService.Save(Constant.QUANTITYDECLINE_BALANCE_STEP, QuantityDeclineBalanceStep.ToString());

            SettingService.Save(Constant.RANDOM_MAX_BALANCE, RandomMaxBalance.ToString());
            SettingService.Save(Constant.RANDOM_MIN_BALANCE, RandomMinBalance.ToString());
            SettingService.Save(Constant.FIXEDQUANTITY_MAX_BALANCE, FixedQuantityMaxBalance.ToString());

            SettingService.Save(Constant.OPTION_QUANTITYDECLINE_MAX_AMOUNT, OptionQuantityDeclineMaxAmount.ToString());
            SettingService.Save(Constant.OPTION_QUANTITYDECLINE_STEP, OptionQuantityDeclineStep.ToString());

            SettingService.Save(Constant.OPTION_RANDOM_MAX_AMOUNT, OptionRandomMaxAmount.ToString());
            SettingService.Save(Constant.OPTION_RANDOM_MIN_AMOUNT, OptionRandomMinAmount.ToString());
            SettingService.Save(Constant.OPTION_FIXEDQUANTITY_MAX_AMOUNT, OptionFixedQuantityMaxAmount.ToString());

            // The top limit is written under SPLIT_TOP_LIMIT here and again under a second key
            // just below, with the same value in both places.
            SettingService.Save(Constant.SPLIT_TOP_LIMIT, SplitTopLimit.ToString());
            // The option order panel reads the same limit under its own lookup.
            SettingService.Save(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(6454), SplitTopLimit.ToString());

            // The default types are saved as their int enum values, the form that OnOpened casts
            // back to SplitTypeEnum. DefaultSplitType may already be the downgraded None rather
            // than the originally stored type.
            SettingService.Save(Constant.DEFAULT_SPLIT_TYPE, (int)DefaultSplitType);
            SettingService.Save(Constant.DEFAULT_OPTION_SPLIT_TYPE, (int)DefaultOptionSplitType);

        }
    }
}
