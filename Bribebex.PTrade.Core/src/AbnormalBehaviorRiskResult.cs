/*
 * Carries the outcome of one abnormal-behavior risk check, with the same indicator, parameter and
 * trigger fields as AbnormalBehaviorRiskBase plus an available entrust quantity.
 */
using Bribebex.TradeApi;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{

    public class AbnormalBehaviorRiskResult
    {
        /// <summary>
        /// 风控指标大类
        /// </summary>
        public char RiskIndexType { get; set; }
        /// <summary>
        /// 风控指标大类Id
        /// </summary>
        public string RiskIndexId { get; set; }
        /// <summary>
        /// 风控类别为交易类时，风控预警机制
        /// </summary>
        public char RiskTriggerWarnModel { get; set; }

        public Dictionary<string, RiskSettingQryResponse> ParamDict { get; set; }

        public bool IsTriggered { get; set; }
        /// <summary>
        /// 风控限制的委托可用数量
        /// </summary>
        public int EnableAmount { get; set; }

        public Dictionary<string, string> TriggerParamDict { get; set; }

        /// <summary>
        /// 触发的委托流水集合
        /// </summary>
        public List<EntrustQryResponse> TriggerEntrustInfos { get; set; }

        /// <summary>
        /// Sets nothing, so the three collections start null and EnableAmount starts at 0, unlike
        /// the base class, which creates its trigger collections.
        /// </summary>
        public AbnormalBehaviorRiskResult()
        {
        }
    }
}
