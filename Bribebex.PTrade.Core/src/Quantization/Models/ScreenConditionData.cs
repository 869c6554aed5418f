/*
 * Holds one screening condition: a checked flag, a field key and input parameter, a condition
 * type, a numeric threshold and a display description. All are read and written through the
 * inherited expression-keyed GetValue/SetValue accessors, and no value is derived from another.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    public class ScreenConditionData : BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }
        /// <summary>
        /// 筛选字段
        /// </summary>
        public string ScreenFieldKey
        {
            get { return GetValue(() => ScreenFieldKey); }
            set { SetValue(() => ScreenFieldKey, value); }
        }
        /// <summary>
        /// 筛选入参
        /// </summary>
        public string ScreenFieldValue
        {
            get { return GetValue(() => ScreenFieldValue); }
            set { SetValue(() => ScreenFieldValue, value); }
        }
        ///// <summary>
        ///// 筛选条件
        ///// </summary>
        public string ScreenType
        {
            // Plain text; this class places no limit on which condition types are allowed.
            get { return GetValue(() => ScreenType); }
            set { SetValue(() => ScreenType, value); }
        }
        ///// <summary>
        ///// 筛选值
        ///// </summary>
        public double ScreenValue
        {
            // The only numeric member, a double that defaults to 0 when never set.
            get { return GetValue(() => ScreenValue); }
            set { SetValue(() => ScreenValue, value); }
        }
        /// <summary>
        /// 筛选描述
        /// </summary>
        public string ScreenCondition
        {
            // Stored separately, so it is not rebuilt when ScreenType or ScreenValue change.
            get { return GetValue(() => ScreenCondition); }
            set { SetValue(() => ScreenCondition, value); }
        }
    }
}
