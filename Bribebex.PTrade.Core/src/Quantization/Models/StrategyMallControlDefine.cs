using Newtonsoft.Json.Linq;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// The member order fixes the integer values, so NumberInput is 0 and Stock is 7. Any stored or
    /// transmitted numeric control type relies on that order, so new kinds belong at the end. Both
    /// Select and Checkbox are described as single choice and MultiSelect as multiple choice, so a
    /// control's selection mode follows from which member is chosen.
    /// </summary>
    public enum StrategyMallControlDefine
    {
        /// <summary>
        /// 自然数输入框
        /// </summary>
        NumberInput,

        /// <summary>
        /// 时间输入框
        /// </summary>
        TimeInput,

        /// <summary>
        /// 日期输入框
        /// </summary>
        DateInput,

        /// <summary>
        /// 下拉框/单选
        /// </summary>
        Select,

        /// <summary>
        /// 复选框/单选
        /// </summary>
        Checkbox,

        /// <summary>
        /// 输入框
        /// </summary>
        Input, 

        /// <summary>
        /// 下拉框/多选
        /// </summary>
        MultiSelect,

        /// <summary>
        /// 股票
        /// </summary>
        Stock
    }
}
