/*
 * Groups the buy-side and sell-side quantity rules of a portfolio entry and checks them before
 * use. Clone gives each side its own cloned ATPortfolioAmountSettingItem and carries over
 * SelectedKey, so edits to the copy do not reach the original's items. Validate runs a fixed
 * sequence of checks, buy side before sell side. On the first failure it shows a warning box
 * through the owning QCControl and returns false at once, so the user sees only one message per
 * call.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioAmountSetting : Setting, ICloneable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATPortfolioAmountSetting() : base()
        {
            // Both sides start as fresh items so that Validate and Clone can read them without
            // null checks.
            this.BuyAmountSet = new ATPortfolioAmountSettingItem();
            this.SellAmountSet = new ATPortfolioAmountSettingItem();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            var model = new ATPortfolioAmountSetting();
            model.BuyAmountSet = (ATPortfolioAmountSettingItem)this.BuyAmountSet.Clone();
            model.SellAmountSet = (ATPortfolioAmountSettingItem)this.SellAmountSet.Clone();
            model.SelectedKey = this.SelectedKey;
            return model;
        }

        /// <summary>
        /// 매수수량설정
        /// </summary>
        public ATPortfolioAmountSettingItem BuyAmountSet { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => this.BuyAmountSet); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => this.BuyAmountSet, value); } }

        /// <summary>
        /// 매도수량설정
        /// </summary>
        public ATPortfolioAmountSettingItem SellAmountSet { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => this.SellAmountSet); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => this.SellAmountSet, value); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            // The container is cast to QCControl only to reach its MessageBox, but the cast runs
            // on every call, so any other container type raises InvalidCastException even when all
            // checks pass.
            var qc = (QCControl)this.Container;
            // Comparisons on int? are false when either bound is null, so an unset bound skips
            // this check. Equal bounds fail: minimum 500 and maximum 500 is rejected.
            if (this.BuyAmountSet.AmountMaximum <= this.BuyAmountSet.AmountMinimum)
            {
                qc.MessageBox.Show("매수수량설정은 수량하한이 수량상한보다작을수없습니다.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (this.SellAmountSet.AmountMaximum <= this.SellAmountSet.AmountMinimum)
            {
                qc.MessageBox.Show("매도수량설정은 수량하한이 수량상한보다작을수없습니다.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // The offset is a double, so the remainder test catches fractions too: 250 leaves 50
            // and 100.5 leaves 0.5, and both are rejected, while 300 passes. Only the Amount
            // offset type is held to multiples of 100.
            if (this.BuyAmountSet.AmountOffsetType == OffsetType.Amount && this.BuyAmountSet.AmountOffset % 100 != 0)
            {
                qc.MessageBox.Show("매수수량설정의 밸런스는 100단위로 입력해주세요.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (this.SellAmountSet.AmountOffsetType == OffsetType.Amount && this.SellAmountSet.AmountOffset % 100 != 0)
            {
                qc.MessageBox.Show("매도수량설정의 밸런스는 100단위로 입력해주세요.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // A null bound is allowed. The explicit null test is needed because null % 100 is
            // null, and null != 0 would count as a failure.
            if (this.BuyAmountSet.AmountMinimum != null && this.BuyAmountSet.AmountMinimum % 100 != 0)
            {
                qc.MessageBox.Show("매수수량설정의 수량하한은 100단위로 입력해주세요.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (this.SellAmountSet.AmountMinimum != null && this.SellAmountSet.AmountMinimum % 100 != 0)
            {
                qc.MessageBox.Show("매도수량설정의 수량하한은 100단위로 입력해주세요.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (this.BuyAmountSet.AmountMaximum != null && this.BuyAmountSet.AmountMaximum % 100 != 0)
            {
                qc.MessageBox.Show("매수수량설정의 수량상한은 100단위로 입력해주세요.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (this.SellAmountSet.AmountMaximum != null && this.SellAmountSet.AmountMaximum % 100 != 0)
            {
                qc.MessageBox.Show("매도수량설정의 수량상한은 100단위로 입력해주세요.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            // This runs after the multiple-of-100 checks, so a value such as -200 passes them (its
            // remainder is zero) and is caught only here, whatever the offset type.
            if (this.BuyAmountSet.AmountOffset < 0)
            {
                qc.MessageBox.Show("매수수량설정의 밸런스는 음수로 입력할 수 없습니다.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            if (this.SellAmountSet.AmountOffset < 0)
            {
                qc.MessageBox.Show("매도수량설정의 밸런스는 음수로 입력할 수 없습니다.", "성향투자", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }
    }
}
