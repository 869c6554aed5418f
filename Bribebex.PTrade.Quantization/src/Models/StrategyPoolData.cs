using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// 策略池信息
    /// </summary>
    public class StrategyPoolData : BindableBase
    {
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked { get { return GetValue(() => IsChecked); } set { SetValue(() => IsChecked, value); } }

        /// <summary>
        /// 策略ID
        /// </summary>
        public string StrategyID { get { return GetValue(() => StrategyID); } set { SetValue(() => StrategyID, value); } }

        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName { get { return GetValue(() => StrategyName); } set { SetValue(() => StrategyName, value); } }

        /// <summary>
        /// 策略简介
        /// </summary>
        public string StrategyIntroduce { get { return GetValue(() => StrategyIntroduce); } set { SetValue(() => StrategyIntroduce, value); } }

        /// <summary>
        /// 是否为自定义策略
        /// </summary>
        public bool IsCustom { get { return GetValue(() => IsCustom); } set { SetValue(() => IsCustom, value); } }
    }
}
