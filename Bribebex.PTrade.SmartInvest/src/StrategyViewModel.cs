/*
 * Holds one strategy row's selection flag and identifiers for data binding. No property has a
 * field of its own: each getter and setter calls the base GetValue or SetValue with a lambda that
 * refers back to the property itself, so the value is keyed by that expression rather than by a
 * string literal.
 */
using TORREBEX.WPF.Core;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 策略 数据模型
    /// </summary>
    public class StrategyViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigns nothing, so every property starts at whatever the base returns for a value never
        /// set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StrategyViewModel()
        {
        }
        /// <summary>
        /// 选择框
        /// </summary>
        public bool IsChecked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<bool>(() => IsChecked); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue<bool>(() => IsChecked, value); }
        }
        /// <summary>
        /// 标识编号
        /// </summary>
        public string ID
        {
            // ID, StrategyID and ModelId are independent strings, and nothing in this class keeps
            // them in step or checks them for null or duplicates.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => ID); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => ID, value); }
        }

        /// <summary>
        ///  策略编号
        /// </summary>
        public string StrategyID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StrategyID); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => StrategyID, value); }
        }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => StrategyName); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => StrategyName, value); }
        }
        /// <summary>
        /// 模型Id
        /// </summary>
        public string ModelId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<string>(() => ModelId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue<string>(() => ModelId, value); }
        }

    }
}
