/*
 * Holds one side's quantity rule: the AmountType, an offset with its OffsetType, and optional
 * lower and upper bounds, where null means no bound. ATPortfolioAmountSetting owns one item for
 * buying and one for selling and validates their values. Clone copies every field plus SelectedKey
 * into a new item.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioAmountSettingItem : Setting, ICloneable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATPortfolioAmountSettingItem() : base()
        {
        }

        /// <summary>
        /// 수량설정(방식)
        /// </summary>
        public AmountType AmountType { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => this.AmountType); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => this.AmountType, value); } }

        /// <summary>
        /// 이탈허용
        /// </summary>
        public OffsetType AmountOffsetType { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AmountOffsetType); } [MethodImpl(MethodImplOptions.NoInlining)] set { if (AmountOffsetType != value) { SetValue(() => AmountOffsetType, value); } } }

        /// <summary>
        /// 수량이탈허용
        /// </summary>
        public double AmountOffset { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AmountOffset); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AmountOffset, value); } }

        /// <summary>
        /// 수량설정(수량하한)
        /// </summary>
        public int? AmountMinimum { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AmountMinimum); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AmountMinimum, value); } }

        /// <summary>
        /// 수량설정(수량상한)
        /// </summary>
        public int? AmountMaximum { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AmountMaximum); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AmountMaximum, value); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // The two bounds and the offset are copied by value, so changing them on the copy
            // leaves this item unchanged.
            var model = new ATPortfolioAmountSettingItem();
            model.AmountMaximum = this.AmountMaximum;
            model.AmountMinimum = this.AmountMinimum;
            model.AmountOffset = this.AmountOffset;
            // AmountOffsetType's setter skips SetValue when the new value equals what GetValue
            // already returns, unlike the other setters here, which always call SetValue.
            model.AmountOffsetType = this.AmountOffsetType;
            model.AmountType = this.AmountType;
            model.SelectedKey = this.SelectedKey;
            return model;
        }
    }
}
