/*
 * Backs a dialog that configures a sell rule made of three optional percentage rules: profit, loss
 * and withdraw. Each rule has its own bounds and a sell-position share, and a price source is
 * picked from a handicap list. Every property stores its value through the base class's GetValue
 * and SetValue. The constructor fills the price-source choices. Ok checks only the rules that are
 * switched on and closes with DialogResult true once all pass. Cancel closes with false, and in
 * both cases the entered values stay in the properties.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class TimeMomentumSellSetViewModel : Plugin
    {
        /// <summary>
        /// Profit rule: Ok requires MinProfitChangePct below MaxProfitChangePct and ProfitSellPct
        /// not zero, but only while IsUseProfitPct is true.
        /// </summary>
        public bool IsUseProfitPct { get => GetValue<bool>(() => IsUseProfitPct); set => SetValue(() => IsUseProfitPct, value); }
        public double MinProfitChangePct { get => GetValue<double>(() => MinProfitChangePct); set => SetValue(() => MinProfitChangePct, value); }
        public double MaxProfitChangePct { get => GetValue<double>(() => MaxProfitChangePct); set => SetValue(() => MaxProfitChangePct, value); }
        public double ProfitSellPct { get => GetValue<double>(() => ProfitSellPct); set => SetValue(() => ProfitSellPct, value); }

        /// <summary>
        /// Loss rule, checked the same way as the profit rule and only while IsUseLossPct is true.
        /// </summary>
        public bool IsUseLossPct { get => GetValue<bool>(() => IsUseLossPct); set => SetValue(() => IsUseLossPct, value); }
        public double MinLossChangePct { get => GetValue<double>(() => MinLossChangePct); set => SetValue(() => MinLossChangePct, value); }
        public double MaxLossChangePct { get => GetValue<double>(() => MaxLossChangePct); set => SetValue(() => MaxLossChangePct, value); }
        public double LossSellPct { get => GetValue<double>(() => LossSellPct); set => SetValue(() => LossSellPct, value); }

        /// <summary>
        /// Withdraw rule: Ok checks only WithdrawSellPct, and MaxWithdrawPct passes through
        /// unchecked.
        /// </summary>
        public bool IsUseWithPct { get => GetValue<bool>(() => IsUseWithPct); set => SetValue(() => IsUseWithPct, value); }
        public double MaxWithdrawPct { get => GetValue<double>(() => MaxWithdrawPct); set => SetValue(() => MaxWithdrawPct, value); }
        public double WithdrawSellPct { get => GetValue<double>(() => WithdrawSellPct); set => SetValue(() => WithdrawSellPct, value); }

        public bool IsUpPriceSell { get => GetValue<bool>(() => IsUpPriceSell); set => SetValue(() => IsUpPriceSell, value); }
        /// <summary>
        /// Stays null until Ok succeeds or Cancel runs.
        /// </summary>
        public bool? DialogResult { get => GetValue<bool?>(() => DialogResult); set => SetValue(() => DialogResult, value); }

        /// <summary>
        /// Holds anonymous objects with Value and Description members, so a bound list can show
        /// Description and select by Value.
        /// </summary>
        public ObservableCollection<Object> Handicaps { get => GetValue<ObservableCollection<Object>>(() => Handicaps); set => SetValue(() => Handicaps, value); }
        public Handicap PriceProp { get => GetValue<Handicap>(() => PriceProp); set => SetValue(() => PriceProp, value); }
        public int PriceOffset { get => GetValue<int>(() => PriceOffset); set => SetValue(() => PriceOffset, value); }

        public TimeMomentumSellSetViewModel()
        {
            InitHandicap();
        }

        /// <summary>
        /// Each read of these properties builds a new DelegateCommand instance.
        /// </summary>
        public ICommand OkCommand => new DelegateCommand(Ok);
        public ICommand CancelCommand => new DelegateCommand(Cancel);
        /// <summary>
        /// The checks run in order and stop at the first failure, which shows one error box and
        /// leaves the dialog open. For example, with profit on, Min 5 and Max 5 fails the range
        /// check before the sell share is looked at.
        /// </summary>
        void Ok()
        {
            if (IsUseProfitPct)
            {
                // Equal bounds are rejected as well as reversed ones.
                if (MinProfitChangePct >= MaxProfitChangePct)
                {
                    MessageBox.Info("百分比止盈区间错误", "错误");
                    return;
                }
                // This is an exact comparison with zero, so a negative share passes.
                if (ProfitSellPct == 0)
                {
                    MessageBox.Info("百分比止盈:卖出仓位不能为0", "错误");
                    return;
                }
            }
            if (IsUseLossPct)
            {
                if (MinLossChangePct >= MaxLossChangePct)
                {
                    MessageBox.Info("百分比止损区间错误", "错误");
                    return;
                }
                if (LossSellPct == 0)
                {
                    MessageBox.Info("百分比止损:卖出仓位不能为0", "错误");
                    return;
                }
            }
            if (IsUseWithPct)
            {
                if (WithdrawSellPct == 0)
                {
                    MessageBox.Info("百分比回撤:卖出仓位不能为0", "错误");
                    return;
                }
            }
            // This runs after the per-rule checks, but those checks are skipped for disabled
            // rules, so with all three flags off nothing has failed and control reaches this
            // message.
            if (!IsUseLossPct && !IsUseProfitPct && !IsUseWithPct)
            {
                MessageBox.Info("规则没有启用", "错误");
                return;
            }
            // DialogResult is set before TryClose so it already holds the outcome when the view
            // closes.
            DialogResult = true;
            TryClose(null);
        }
        void Cancel()
        {
            DialogResult = false;
            TryClose(null);
        }
        void InitHandicap()
        {
            // LastPrice takes its description from a literal string, while every other entry reads
            // it from the enum through EnumHelper.
            Handicaps = new ObservableCollection<Object>(){
                new { Value = Handicap.LastPrice,Description="最新价"},
                new { Value = Handicap.BidPrice1,Description = Bribebex.Core.EnumHelper.GetDescription(Handicap.BidPrice1)},
                new { Value = Handicap.BuyVolume,Description= Bribebex.Core.EnumHelper.GetDescription(Handicap.BuyVolume)},
                new { Value = Handicap.OfferPrice1,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.OfferPrice1)},
                new { Value = Handicap.SellVolume,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.SellVolume)},
                new { Value = Handicap.BidPrice2,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BidPrice2)},
                new { Value = Handicap.BidPrice3,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BidPrice3)},
                new { Value = Handicap.BidPrice4,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BidPrice4)},
                new { Value = Handicap.BidPrice5,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BidPrice5)},
                new { Value = Handicap.BuyVolume2,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BuyVolume2)},
                new { Value = Handicap.BuyVolume3,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BuyVolume3)},
                new { Value = Handicap.BuyVolume4,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BuyVolume4)},
                new { Value = Handicap.BuyVolume5,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.BuyVolume5)},
                new { Value = Handicap.OfferPrice2,Description=Bribebex.Core.EnumHelper.GetDescription(Handicap.OfferPrice2)},
            };

            // BidPrice1 is the initial price source, so a selector bound to PriceProp starts on
            // that entry.
            PriceProp = Handicap.BidPrice1;
        }
    }
}
