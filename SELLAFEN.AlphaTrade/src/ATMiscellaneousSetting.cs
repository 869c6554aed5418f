/*
 * Holds miscellaneous trading settings as bindable properties stored through the base class's
 * GetValue and SetValue, and can copy itself. SpreadPriceOffsetType and SpreadPriceOffset are
 * coupled: changing the type zeroes the offset, and an offset outside the range allowed for the
 * current type is replaced by zero. Clone copies every stored setting into a new instance and sets
 * the type before the offset so that the copied offset survives.
 */
using TORREBEX.WPF.Core;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace SELLAFEN.AlphaTrade
{
    public class ATMiscellaneousSetting : ViewModelBase, ICloneable
    {
        /// <summary>
        /// The defaults are a micro transfer step, a withdraw time of 10, non-radical transfer and
        /// round-up rounding. RiskRatioMaximum and the spread settings are left unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATMiscellaneousSetting()
        {
            TransferStep = AlgorithmicStepTpye.Micro;
            TransferWithdrawTime = 10;
            IsTransferRadical = false;
            TransferRoundType = RoundType.RoundUp;
        }

        /// <summary>
        /// Nullable; a null is stored as is, and no range is checked here.
        /// </summary>
        public double? RiskRatioMaximum
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<double?>> expression = (() => RiskRatioMaximum);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<double?>> expression = (() => RiskRatioMaximum);
                SetValue(expression, value);
            }
        }

        public CommissionType SpreadPriceType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<CommissionType>> expression = (() => SpreadPriceType);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<CommissionType>> expression = (() => SpreadPriceType);
                SetValue(expression, value);
            }
        }

        public OffsetType SpreadPriceOffsetType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<OffsetType>> expression = (() => SpreadPriceOffsetType);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only a real change resets the offset, so assigning the current type again keeps
                // it. The offset is zeroed because its allowed range depends on the type: an
                // offset of 500, valid under None, would be out of range under OffsetRatio.
                if (SpreadPriceOffsetType != value)
                {
                    Expression<Func<OffsetType>> expression = (() => SpreadPriceOffsetType);
                    SetValue(expression, value);
                    SpreadPriceOffset = 0.0;
                }
            }
        }

        public double SpreadPriceOffset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<double>> expression = (() => SpreadPriceOffset);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<double>> expression = (() => SpreadPriceOffset);
                SetValue(expression, value);
                // The allowed range is strictly between -1000 and 1000 for None and strictly
                // between -100 and 100 for OffsetRatio; other types are not bounded. The value is
                // stored first and checked afterwards, so under OffsetRatio an input of 150, or
                // exactly 100, is briefly stored and then replaced by 0.0. The nested set of 0.0
                // passes the check and ends the recursion.
                if ((SpreadPriceOffsetType == OffsetType.None && (SpreadPriceOffset >= 1000.0 || SpreadPriceOffset <= -1000.0)) || (SpreadPriceOffsetType == OffsetType.OffsetRatio && (SpreadPriceOffset >= 100.0 || SpreadPriceOffset <= -100.0)))
                {
                    SpreadPriceOffset = 0.0;
                }
            }
        }

        public AlgorithmicStepTpye TransferStep
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<AlgorithmicStepTpye>> expression = (() => TransferStep);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<AlgorithmicStepTpye>> expression = (() => TransferStep);
                SetValue(expression, value);
            }
        }

        /// <summary>
        /// Nullable int set to 10 by the constructor; null is accepted and stored.
        /// </summary>
        public int? TransferWithdrawTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<int?>> expression = (() => TransferWithdrawTime);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<int?>> expression = (() => TransferWithdrawTime);
                SetValue(expression, value);
            }
        }

        public bool IsTransferRadical
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<bool>> expression = (() => IsTransferRadical);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<bool>> expression = (() => IsTransferRadical);
                SetValue(expression, value);
            }
        }

        public RoundType TransferRoundType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Expression<Func<RoundType>> expression = (() => TransferRoundType);
                return GetValue(expression);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Expression<Func<RoundType>> expression = (() => TransferRoundType);
                SetValue(expression, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            var aTMiscellaneousSetting = new ATMiscellaneousSetting();
            aTMiscellaneousSetting.RiskRatioMaximum = RiskRatioMaximum;
            aTMiscellaneousSetting.SpreadPriceType = SpreadPriceType;
            // The type must be copied before the offset. The type setter zeroes the offset when
            // the type changes, so the reverse order would lose the copied offset whenever the
            // type differs from the new instance's current value.
            aTMiscellaneousSetting.SpreadPriceOffsetType = SpreadPriceOffsetType;
            aTMiscellaneousSetting.SpreadPriceOffset = SpreadPriceOffset;
            aTMiscellaneousSetting.TransferStep = TransferStep;
            aTMiscellaneousSetting.TransferWithdrawTime = TransferWithdrawTime;
            aTMiscellaneousSetting.IsTransferRadical = IsTransferRadical;
            aTMiscellaneousSetting.TransferRoundType = TransferRoundType;
            return aTMiscellaneousSetting;
        }
    }
}
