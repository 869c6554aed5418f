/*
 * Bindable record of a strategy's name, value and StrategyType, whose getters and setters store
 * values through the GetValue and SetValue helpers of BindableBase.
 */
using Bribebex.PBOXFAST.Strategy;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.StrategyMonitor.Models
{
    public class StrategyInfo : BindableBase
    {
        public string StrategyName
        {
            get { return GetValue(() => StrategyName); }
            set { SetValue(() => StrategyName, value); }
        }

        public string StrategyValue
        {
            get { return GetValue(() => StrategyValue); }
            set { SetValue(() => StrategyValue, value); }
        }

        public StrategyType StrategyType
        {
            get { return GetValue(() => StrategyType); }
            set { SetValue(() => StrategyType, value); }
        }
    }
}
