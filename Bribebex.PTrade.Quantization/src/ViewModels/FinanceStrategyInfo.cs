using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 财务策略
    /// </summary>
    public class FinanceStrategyInfo
    {
        /// <summary>
        /// 策略Key
        /// </summary>
        public string StrategyKey { get; set; }
        /// <summary>
        /// 策略名称
        /// </summary>
        public string StrategyName { get; set; }
        /// <summary>
        /// 策略说明
        /// </summary>
        public string StrategyMark { get; set; }

    }
}
