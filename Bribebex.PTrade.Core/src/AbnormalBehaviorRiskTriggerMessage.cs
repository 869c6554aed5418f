using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 异常交易行为风险触发消息通知
    /// </summary>
    public class AbnormalBehaviorRiskTriggerMessage : MessageBase
    {
        /// <summary>
        /// 异常交易行为风险触发结果检查结果
        /// </summary>
        public AbnormalBehaviorRiskResult AbnormalBehaviorRiskResult { get; set; }
    }
}
