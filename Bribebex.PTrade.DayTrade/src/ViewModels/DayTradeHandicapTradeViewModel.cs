/*
 * A view model for trading from the order book. Clicking a quote level places a fast buy or sell
 * at that level's price, using either the left or the right amount box. It remembers which box the
 * last order used, so a later request to focus the generic handicap amount field lands on that
 * box. The withdraw commands cancel every cancelable entrust at a clicked price and direction, but
 * only after the user confirms. Resets fill both boxes with DefaultAmount, and clears set both to
 * null; each runs after the base class's own reset. After a last-price change, the buy-able amount
 * is refreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.DayTrade.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeHandicapTradeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeHandicapTradeViewModel : DayTradeMouseTradeViewModel
    {
        /// <summary>
        /// In keyboard mode (minimal or keyboard), a left-click on a price uses the base
        /// EntrustAmount instead of LeftAmount.
        /// </summary>
        protected override int? PriceLeftClickAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsKeyBoard ? EntrustAmount : LeftAmount; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DayTradeHandicapTradeViewModel()
        {
        }

        #region property

        /// <summary>
        /// The amount used by LeftBuyCommand and LeftSellCommand, and by price left-clicks outside
        /// keyboard mode.
        /// </summary>
        public int? LeftAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => LeftAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => LeftAmount, value); }
        }

        public int? RightAmount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => RightAmount); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => RightAmount, value); }
        }

        #endregion

        #region command

        /// <summary>
        /// Records the amount box behind the last fast order; FocusedTo sends
        /// Handicap_EntrustAmount here. It starts at box 1, so the left box is the default.
        /// </summary>
        private FocusedElement _tempFocusedElement = FocusedElement.Handicap_EntrustAmount_1;

        public RelayCommand<QuoteLevelInfo> LeftBuyCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each get builds a new command. The focus target is set before ordering, so a
                // later request for the generic amount field goes back to the left box.
                return new RelayCommand<QuoteLevelInfo>(info =>
                {
                    _tempFocusedElement = FocusedElement.Handicap_EntrustAmount_1;
                    FastEntrust('1', info, LeftAmount);
                });
            }
        }

        public RelayCommand<QuoteLevelInfo> RightBuyCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand<QuoteLevelInfo>(info =>
                {
                    _tempFocusedElement = FocusedElement.Handicap_EntrustAmount_2;
                    FastEntrust('1', info, RightAmount);
                });
            }
        }

        public RelayCommand<QuoteLevelInfo> LeftSellCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand<QuoteLevelInfo>(info =>
                {
                    _tempFocusedElement = FocusedElement.Handicap_EntrustAmount_1;
                    FastEntrust('2', info, LeftAmount);
                });
            }
        }

        public RelayCommand<QuoteLevelInfo> RightSellCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand<QuoteLevelInfo>(info =>
                {
                    _tempFocusedElement = FocusedElement.Handicap_EntrustAmount_2;
                    FastEntrust('2', info, RightAmount);
                });
            }
        }


        /// <summary>
        /// Buy is '1' and sell is '2', matching the direction text in the withdraw prompt.
        /// </summary>
        public RelayCommand<QuoteLevelInfo> WithdrawBuyPriceCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new RelayCommand<QuoteLevelInfo>(info => WithdrawPrice(info, '1')); }
        }

        public RelayCommand<QuoteLevelInfo> WithdrawSellPriceCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new RelayCommand<QuoteLevelInfo>(info => WithdrawPrice(info, '2')); }
        }

        #endregion


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FastEntrust(char entrustBs, QuoteLevelInfo info, int? amount)
        {
            if (info != null && (info.Price ?? 0.0m) > 0.0m)
            {
                FastEntrust(entrustBs, info.Price.CastTo(0D), amount);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WithdrawPrice(QuoteLevelInfo info, char entrustBs)
        {
            // A null info or a null price gives 0.0, which fails the positive check, so nothing is
            // shown or cancelled.
            var price = info?.Price.CastTo(0.0) ?? 0.0;
            if (price.DoubleGreaterThan(0.0))
            {
                // The prompt shows the price to two decimals, and the direction as buy for '1' and
                // sell for any other value.
                var message = string.Format("您确定要撤掉委托价格是{0:0.00},委托方向为{1}的所有委托吗？", price, entrustBs == '1' ? "买" : "卖");
                if (!ConfirmWithdraw(message))
                {
                    return;
                }
                var list = new List<IEntrustQryResponse>();
                // The matching entrusts are copied while holding EntrustInfoLocker, so
                // HandleWithdraw works on a fixed snapshot. Prices are compared with DoubleEquals
                // rather than ==.
                lock (EntrustInfoLocker)
                {
                    list = new List<IEntrustQryResponse>(EntrustInfos.Where(e => e.CanCancel && e.EntrustPrice.DoubleEquals(price) && e.EntrustBS == entrustBs));
                }
                // If nothing matches, the user gets an info message and HandleWithdraw is never
                // called.
                if (list.Count <= 0)
                {
                    MessageBox.Info("没有找到符合要求的委托数据！", "提示");
                    return;
                }
                HandleWithdraw(list);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetDefaultEntrustAmount()
        {
            base.SetDefaultEntrustAmount();
            // Both boxes reset to the same DefaultAmount after the base class resets its own
            // amount.
            LeftAmount = RightAmount = DefaultAmount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ClearInput()
        {
            base.ClearInput();
            RightAmount = LeftAmount = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void FocusedTo(FocusedElement element)
        {
            // Only the generic handicap amount target is remapped. For example, after
            // RightSellCommand it becomes Handicap_EntrustAmount_2.
            if (element == FocusedElement.Handicap_EntrustAmount)
                element = _tempFocusedElement;
            base.FocusedTo(element);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async void OnLastPriceChanged()
        {
            base.OnLastPriceChanged();
            await UpdateEnableBuyAmount();
        }
    }
}
