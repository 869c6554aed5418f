/*
 * Describes one quantization trade row for a bindable view: a check flag, trade and strategy
 * identity, strategy code and custom code, mode, business type, status, frequency and start time.
 * Every property goes through the inherited GetValue and SetValue with a lambda naming itself.
 * Business type and frequency each appear twice, as a text property and a matching Value property.
 * The code keeps no link between the two members of a pair, so whoever fills one must fill the
 * other. Status is the only nullable number, so a row may have no status at all.
 */
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    public class QuantizationTradeData : BindableBase
    {
        public QuantizationTradeData()
        {
        }

        public bool IsChecked
        {
            // IsChecked is a selection flag for the view and carries no trade data.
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
        /// 策略ID
        /// </summary>
        public string QuantizationStrategyID
        {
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
        /// 策略代码
        /// </summary>
        public string QuantizationStrategyContent
        {
            // The strategy code and the custom code are separate strings, so either can be set
            // without changing the other.
            get { return GetValue(() => QuantizationStrategyContent); }
            set { SetValue(() => QuantizationStrategyContent, value); }
        }

        /// <summary>
        /// 策略自定义代码
        /// </summary>
        public string QuantizationStrategyCodeExtend
        {
            get { return GetValue(() => QuantizationStrategyCodeExtend); }
            set { SetValue(() => QuantizationStrategyCodeExtend, value); }
        }

        /// <summary>
        /// 交易模式
        /// </summary>
        public string QuantizationStrategyMode
        {
            get { return GetValue(() => QuantizationStrategyMode); }
            set { SetValue(() => QuantizationStrategyMode, value); }
        }

        /// <summary>
        /// 交易标的类型
        /// </summary>
        public string QuantizationTradeBusinessType
        {
            get { return GetValue(() => QuantizationTradeBusinessType); }
            set { SetValue(() => QuantizationTradeBusinessType, value); }
        }

        /// <summary>
        /// Paired with QuantizationTradeBusinessType but set on its own; nothing here derives one
        /// from the other, so the two can disagree.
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
            // Nullable, so null means no status was given, which is distinct from any real status
            // code such as 0.
            get { return GetValue(() => QuantizationTradeStatus); }
            set { SetValue(() => QuantizationTradeStatus, value); }
        }

        /// <summary>
        /// 执行频率
        /// </summary>
        public string QuantizationTradeFrequency
        {
            get { return GetValue(() => QuantizationTradeFrequency); }
            set { SetValue(() => QuantizationTradeFrequency, value); }
        }

        /// <summary>
        /// Companion to QuantizationTradeFrequency; as with the business type pair, the two are set
        /// separately and are not kept in step.
        /// </summary>
        public string QuantizationTradeFrequencyValue
        {
            get { return GetValue(() => QuantizationTradeFrequencyValue); }
            set { SetValue(() => QuantizationTradeFrequencyValue, value); }
        }

        /// <summary>
        /// 策略触发时间
        /// </summary>
        public string QuantizationTradeStartTime
        {
            // Kept as text rather than a time type, so no format is enforced when it is set.
            get { return GetValue(() => QuantizationTradeStartTime); }
            set { SetValue(() => QuantizationTradeStartTime, value); }
        }
    }
}
