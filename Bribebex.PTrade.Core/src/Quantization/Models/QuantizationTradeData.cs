/*
 * Describes one quantized trade for display and selection: its own ID and name, the strategy
 * provider and strategy behind it, and its business type, frequency, status and start time. Every
 * property is stored through the BindableBase GetValue and SetValue helpers, keyed by a lambda
 * naming the property. Several facts come in pairs, such as a type and its value or a provider
 * name and its ID, and nothing in the class keeps a pair consistent.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core.Quantization.Models
{
    /// <summary>
    /// 量化交易数据
    /// </summary>
    public class QuantizationTradeData:BindableBase
    {
        /// <summary>
        /// 初始化<see cref="QuantizationTradeData"/>的新实例。
        /// </summary>
        public QuantizationTradeData()
        {

        }

        /// <summary>
        /// 选中标志
        /// </summary>
        public bool IsChecked
        {
            get { return GetValue(() => IsChecked); }
            set { SetValue(() => IsChecked, value); }
        }

        /// <summary>
        /// 交易ID
        /// </summary>
        public string QuantizationTradeID
        {
            get { return GetValue(() => QuantizationTradeID); }
            set { SetValue(() => QuantizationTradeID, value); }
        }

        /// <summary>
        /// 交易名称
        /// </summary>
        public string QuantizationTradeName
        {
            get { return GetValue(() => QuantizationTradeName); }
            set { SetValue(() => QuantizationTradeName, value); }
        }

        /// <summary>
        /// 策略商
        /// </summary>
        public string StrategyProviderName
        {
            // The provider name and the integer StrategyProviderId are set separately; changing
            // one does not update the other.
            get { return GetValue(() => StrategyProviderName); }
            set { SetValue(() => StrategyProviderName, value); }
        }

        /// <summary>
        /// 策略商ID
        /// </summary>
        public int StrategyProviderId
        {
            get { return GetValue(() => StrategyProviderId); }
            set { SetValue(() => StrategyProviderId, value); }
        }

        /// <summary>
        /// 策略ID
        /// </summary>
        public string QuantizationStrategyID
        {
            // The strategy ID is a string while the provider ID is an int, so the two cannot be
            // compared or swapped directly.
            get { return GetValue(() => QuantizationStrategyID); }
            set { SetValue(() => QuantizationStrategyID, value); }
        }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string QuantizationStrategyName
        {
            get { return GetValue(() => QuantizationStrategyName); }
            set { SetValue(() => QuantizationStrategyName, value); }
        }

        /// <summary>
        /// 策略描述
        /// </summary>
        public string QuantizationStrategyContent
        {
            get { return GetValue(() => QuantizationStrategyContent); }
            set { SetValue(() => QuantizationStrategyContent, value); }
        }

        /// <summary>
        /// 策略代码
        /// </summary>
        public string QuantizationStrategyCodeExtend
        {
            // The strategy code is kept as a plain string and is not validated or parsed here.
            get { return GetValue(() => QuantizationStrategyCodeExtend); }
            set { SetValue(() => QuantizationStrategyCodeExtend, value); }
        }

        /// <summary>
        /// 策略模式
        /// </summary>
        public string QuantizationStrategyMode
        {
            get { return GetValue(() => QuantizationStrategyMode); }
            set { SetValue(() => QuantizationStrategyMode, value); }
        }

        /// <summary>
        /// 交易业务类型
        /// </summary>
        public string QuantizationTradeBusinessType
        {
            // BusinessType and BusinessTypeValue are two independent strings; a caller that sets
            // one must also set the other to keep them matched.
            get { return GetValue(() => QuantizationTradeBusinessType); }
            set { SetValue(() => QuantizationTradeBusinessType, value); }
        }

        /// <summary>
        /// 交易业务类型值
        /// </summary>
        public string QuantizationTradeBusinessTypeValue
        {
            get { return GetValue(() => QuantizationTradeBusinessTypeValue); }
            set { SetValue(() => QuantizationTradeBusinessTypeValue, value); }
        }

        /// <summary>
        /// 交易状态
        /// </summary>
        public int? QuantizationTradeStatus
        {
            // This is nullable, so a trade with no known status holds null, which differs from a
            // status of 0.
            get { return GetValue(() => QuantizationTradeStatus); }
            set { SetValue(() => QuantizationTradeStatus, value); }
        }

        /// <summary>
        /// 交易频率
        /// </summary>
        public string QuantizationTradeFrequency
        {
            // As with the business type, the frequency and its value are separate strings that
            // nothing here keeps in step.
            get { return GetValue(() => QuantizationTradeFrequency); }
            set { SetValue(() => QuantizationTradeFrequency, value); }
        }

        /// <summary>
        /// 交易频率值
        /// </summary>
        public string QuantizationTradeFrequencyValue
        {
            get { return GetValue(() => QuantizationTradeFrequencyValue); }
            set { SetValue(() => QuantizationTradeFrequencyValue, value); }
        }

        /// <summary>
        /// 交易开始时间
        /// </summary>
        public string QuantizationTradeStartTime
        {
            // The start time is stored as text, so no date parsing or format check happens when it
            // is set, and any comparison or sort on it works on the string.
            get { return GetValue(() => QuantizationTradeStartTime); }
            set { SetValue(() => QuantizationTradeStartTime, value); }
        }
    }
}
