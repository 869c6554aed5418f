/*
 * Holds the buy-side and sell-side price rules for a portfolio and checks them before use. Each
 * side is an ATPortfolioPriceSettingItem, and every property is read and written through the
 * inherited GetValue/SetValue pair, keyed by a property expression. Clone copies both sides into
 * new items, so the copy can be edited without touching the original. Validate shows the first bad
 * rule in a message box from the owning QCControl and returns false.
 */
using SELLAFEN.AlgoTrade;
using System;
using System.Windows;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioPriceSetting : Setting, ICloneable
    {
        public ATPortfolioPriceSetting()
        {
            // Both sides start as fresh items, so Validate and Clone can dereference them without
            // null checks.
            this.BuyPriceSet = new ATPortfolioPriceSettingItem();
            this.SellPriceSet = new ATPortfolioPriceSettingItem();
        }

        public ATPortfolioPriceSettingItem BuyPriceSet { get { return GetValue(() => BuyPriceSet); } set { SetValue(() => BuyPriceSet, value); } }
        public ATPortfolioPriceSettingItem SellPriceSet { get { return GetValue(() => SellPriceSet); } set { SetValue(() => SellPriceSet, value); } }

        public object Clone()
        {
            // Each side is cloned rather than shared, so changing a side of the copy does not
            // change this setting.
            var p = new ATPortfolioPriceSetting()
            {
                BuyPriceSet = (ATPortfolioPriceSettingItem)this.BuyPriceSet.Clone(),
                SellPriceSet = (ATPortfolioPriceSettingItem)this.SellPriceSet.Clone(),
                SelectedKey = this.SelectedKey
            };
            return p;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. With nullable bounds, &lt;=
        /// is false when either bound is null, so an unset minimum or maximum passes the range
        /// check.
        /// </summary>
        public override bool Validate()
        {
            var ct = (QCControl)this.Container;
            if (this.BuyPriceSet.LimitPriceMaximum <= this.BuyPriceSet.LimitPriceMinimum)
            {
                ct.MessageBox.Show("买入价格的范围最大值不能小于等于最小值", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (this.SellPriceSet.LimitPriceMaximum <= this.SellPriceSet.LimitPriceMinimum)
            {
                ct.MessageBox.Show("卖出价格的范围最小值不能小于等于最大值", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // Fixed-value offsets must be whole numbers: 3 gives 300 % 100 = 0 and passes, while
            // 2.5 gives 250 % 100 = 50 and fails. Percent offsets are not checked here and may
            // have fractions.
            if (this.BuyPriceSet.PriceOffsetType == OffsetType.Value && !(this.BuyPriceSet.PriceOffset * 100 % 100 == 0))
            {
                ct.MessageBox.Show("买入的偏移点数设置不正确", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            if (this.SellPriceSet.PriceOffsetType == OffsetType.Value && !(this.SellPriceSet.PriceOffset * 100 % 100 == 0))
            {
                ct.MessageBox.Show("卖出的偏移点数设置不正确", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
    }

    public class ATPortfolioPriceSettingItem : Setting, ICloneable
    {
        public CommissionType Handicap { get { return GetValue(() => this.Handicap); } set { SetValue(() => this.Handicap, value); } }
        /// <summary>
        /// Changing the type resets the offset to 0, since the same number means a different amount
        /// under each type. Assigning the type it already has keeps the offset.
        /// </summary>
        public OffsetType PriceOffsetType { get { return GetValue(() => this.PriceOffsetType); } set { if (this.PriceOffsetType != value) { SetValue(() => this.PriceOffsetType, value); this.PriceOffset = 0; } } }
        /// <summary>
        /// The value is stored first and then replaced with 0 if it is out of range for the current
        /// type. The bound is an absolute 1000 for Value and 100 for Percent, so 150 as a percent
        /// becomes 0 while 150 as a value stays.
        /// </summary>
        public double PriceOffset { get { return GetValue(() => this.PriceOffset); } set { SetValue(() => this.PriceOffset, value); if ((this.PriceOffsetType == OffsetType.Value && (this.PriceOffset >= 1000 || this.PriceOffset <= -1000)) || (this.PriceOffsetType == OffsetType.Percent && (this.PriceOffset >= 100 || this.PriceOffset <= -100))) { this.PriceOffset = 0; } } }

        public LimitPriceType LimitPriceType { get { return GetValue(() => this.LimitPriceType); } set { SetValue(() => this.LimitPriceType, value); } }
        public double? LimitPriceMinimum { get { return GetValue(() => this.LimitPriceMinimum); } set { SetValue(() => this.LimitPriceMinimum, value); } }
        public double? LimitPriceMaximum { get { return GetValue(() => this.LimitPriceMaximum); } set { SetValue(() => this.LimitPriceMaximum, value); } }

        public double? PriceSpread { get { return GetValue(() => this.PriceSpread); } set { SetValue(() => this.PriceSpread, value); } }

        public object Clone()
        {
            // PriceOffsetType is assigned before PriceOffset in this initializer. Setting the type
            // resets the offset to 0, which would wipe an offset copied earlier.
            var p = new ATPortfolioPriceSettingItem()
            {
                Handicap = this.Handicap,
                LimitPriceMaximum = this.LimitPriceMaximum,
                LimitPriceMinimum = this.LimitPriceMinimum,
                LimitPriceType = this.LimitPriceType,
                PriceOffsetType = this.PriceOffsetType,
                PriceOffset = this.PriceOffset,
                PriceSpread = this.PriceSpread,
                SelectedKey = this.SelectedKey
            };
            return p;
        }
    }
}
