/*
 * Holds a daily time window and the buy-side and sell-side trigger conditions for a portfolio, and
 * checks them before use. The window defaults to 09:30 to 15:00. Each side is an
 * ATPortfolioTriggerSettingItem, and its index-price and deviation ranges are checked only when
 * their enable flag is set. Clone copies the times and clones both items. Validate shows the first
 * problem in a message box from the owning QCControl and returns false.
 */
using SELLAFEN.AlgoTrade;
using System;
using System.Linq;
using System.Windows;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioTriggerSetting : Setting, ICloneable
    {
        public ATPortfolioTriggerSetting()
        {
            // The date part is fixed at 1900-01-01, and Validate ignores it, comparing only hours,
            // minutes and seconds.
            this.TriggerBeginTime = new DateTime(1900, 1, 1, 9, 30, 0);
            this.TriggerEndTime = new DateTime(1900, 1, 1, 15, 0, 0);
            this.BuyTriggerSet = new ATPortfolioTriggerSettingItem();
            this.SellTriggerSet = new ATPortfolioTriggerSettingItem();
        }

        public DateTime TriggerBeginTime { get { return GetValue(() => TriggerBeginTime); } set { SetValue(() => TriggerBeginTime, value); } }
        public DateTime TriggerEndTime { get { return GetValue(() => TriggerEndTime); } set { SetValue(() => TriggerEndTime, value); } }
        public ATPortfolioTriggerSettingItem BuyTriggerSet { get { return GetValue(() => BuyTriggerSet); } set { SetValue(() => BuyTriggerSet, value); } }
        public ATPortfolioTriggerSettingItem SellTriggerSet { get { return GetValue(() => SellTriggerSet); } set { SetValue(() => SellTriggerSet, value); } }

        public object Clone()
        {
            // Starts from a new setting, whose constructor defaults are then overwritten by the
            // copied times and cloned items.
            var p = new ATPortfolioTriggerSetting();
            p.TriggerBeginTime = this.TriggerBeginTime;
            p.TriggerEndTime = this.TriggerEndTime;
            p.BuyTriggerSet = (ATPortfolioTriggerSettingItem)this.BuyTriggerSet.Clone();
            p.SellTriggerSet = (ATPortfolioTriggerSettingItem)this.SellTriggerSet.Clone();
            return p;
        }

        public override bool Validate()
        {
            var ct = (QCControl)this.Container;
            // Formatting as HHmmss and parsing gives an integer that sorts like the time of day.
            // For example, 09:30:00 becomes 93000 and 15:00:00 becomes 150000, so the comparison
            // ignores the date and any fractional seconds.
            var begin = int.Parse(this.TriggerBeginTime.ToString("HHmmss"));
            var end = int.Parse(this.TriggerEndTime.ToString("HHmmss"));
            // Equal times are rejected as well, so the window must span at least one second.
            if (end <= begin)
            {
                ct.MessageBox.Show("终止时间必须大于起始时间", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;            
            }
            // Each enabled range is checked in the same order: the ordering of the bounds first,
            // then that the maximum is set, then that the minimum is set. A lifted <= on double?
            // is false when either side is null, so a missing bound skips the ordering check and
            // is caught by the null checks that follow.
            if (this.BuyTriggerSet.EnableIndexPrice)
            {
                if (this.BuyTriggerSet.IndexPriceMaximum <= this.BuyTriggerSet.IndexPriceMinimum)
                {
                    ct.MessageBox.Show("买入大盘最大值不能小于等于最小值", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.BuyTriggerSet.IndexPriceMaximum == null)
                {
                    ct.MessageBox.Show("买入大盘最大值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.BuyTriggerSet.IndexPriceMinimum == null)
                {
                    ct.MessageBox.Show("买入大盘最小值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            // Deviation bounds follow the same rule as the index bounds: both must be set and the
            // maximum must be strictly above the minimum. For example, a minimum of 1 and a
            // maximum of 1 fails.
            if (this.BuyTriggerSet.EnableDeviation)
            {
                if (this.BuyTriggerSet.DeviationMaximum <= this.BuyTriggerSet.DeviationMinimum)
                {
                    ct.MessageBox.Show("买入偏离理论价格区间最大值不能大于等于最小值", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.BuyTriggerSet.DeviationMaximum == null)
                {
                    ct.MessageBox.Show("买入偏离理论价格区间最大值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.BuyTriggerSet.DeviationMinimum == null)
                {
                    ct.MessageBox.Show("买入偏离理论价格区间最小值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            // The sell side repeats the buy-side checks on its own item. A disabled sell range is
            // not checked, even if its bounds are inconsistent.
            if (this.SellTriggerSet.EnableIndexPrice)
            {
                if (this.SellTriggerSet.IndexPriceMaximum <= this.SellTriggerSet.IndexPriceMinimum)
                {
                    ct.MessageBox.Show("卖出买入大盘最大值不能小于等于最小值", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.SellTriggerSet.IndexPriceMaximum == null)
                {
                    ct.MessageBox.Show("卖出大盘最大值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.SellTriggerSet.IndexPriceMinimum == null)
                {
                    ct.MessageBox.Show("卖出大盘最小值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            if (this.SellTriggerSet.EnableDeviation)
            {
                if (this.SellTriggerSet.DeviationMaximum <= this.SellTriggerSet.DeviationMinimum)
                {
                    ct.MessageBox.Show("卖出偏离理论价格区间最大值不能大于等于最小值", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.SellTriggerSet.DeviationMaximum == null)
                {
                    ct.MessageBox.Show("卖出偏离理论价格区间最大值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (this.SellTriggerSet.DeviationMinimum == null)
                {
                    ct.MessageBox.Show("卖出偏离理论价格区间最小值必须设定", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
            }
            // Reaching here means the window is ordered and every enabled range has both bounds
            // set, with the maximum above the minimum. Disabled ranges may hold any values.
            return true;
        }
    }

    public class ATPortfolioTriggerSettingItem : Setting, ICloneable
    {
        /// <summary>
        /// The enable flags decide whether Validate looks at the matching bounds; the bounds stay
        /// stored either way.
        /// </summary>
        public bool EnableIndexPrice { get { return GetValue(() => EnableIndexPrice); } set { SetValue(() => EnableIndexPrice, value); } }
        public Index Index { get { return GetValue(() => this.Index); } set { SetValue(() => this.Index, value); } }
        public double? IndexPriceMinimum { get { return GetValue(() => IndexPriceMinimum); } set { SetValue(() => IndexPriceMinimum, value); } }
        public double? IndexPriceMaximum { get { return GetValue(() => IndexPriceMaximum); } set { SetValue(() => IndexPriceMaximum, value); } }

        public bool EnableDeviation { get { return GetValue(() => EnableDeviation); } set { SetValue(() => EnableDeviation, value); } }
        public double? DeviationMinimum { get { return GetValue(() => DeviationMinimum); } set { SetValue(() => DeviationMinimum, value); } }
        public double? DeviationMaximum { get { return GetValue(() => DeviationMaximum); } set { SetValue(() => DeviationMaximum, value); } }

        /// <summary>
        /// Copies every property value into a new item, including SelectedKey, so reassigning
        /// properties on the copy leaves this item unchanged.
        /// </summary>
        public object Clone()
        {
            var p = new ATPortfolioTriggerSettingItem()
            {
                DeviationMaximum = this.DeviationMaximum,
                DeviationMinimum = this.DeviationMinimum,
                EnableDeviation = this.EnableDeviation,
                EnableIndexPrice = this.EnableIndexPrice,
                Index = this.Index,
                IndexPriceMaximum = this.IndexPriceMaximum,
                IndexPriceMinimum = this.IndexPriceMinimum,
                SelectedKey = this.SelectedKey
            };
            return p;
        }
    }
}
