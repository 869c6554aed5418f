/*
 * Holds the state of one abnormal-behavior risk indicator: its identifiers, enablement and warning
 * model, its string-keyed parameter settings, whether it has triggered, and the entrust records
 * and parameter values recorded for the trigger.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    public class AbnormalBehaviorRiskBase
    {
        public SecuUser secuUser { get; set; }

        public char RiskIndexType { get; set; }

        public string RiskIndexId { get; set; }

        public bool IsEnable { get; set; }

        public char RiskTriggerWarnModel { get; set; }

        public bool HasTriggered { get; set; }

        public Dictionary<string, RiskSettingQryResponse> ParamDict { get; set; }

        public List<EntrustQryResponse> TriggerEntrustInfos { get; set; }

        public Dictionary<string, string> TriggerParamDict { get; set; }

        /// <summary>
        /// Public lock object; the code shown here never takes this lock itself.
        /// </summary>
        public readonly object Locker = new object();

        public AbnormalBehaviorRiskBase()
        {
            // The cast to Global throws if the registered IGlobal is another type.
            secuUser = ((Global)IoC.Get<IGlobal>()).SecuUser;
            TriggerEntrustInfos = new List<EntrustQryResponse>();
            TriggerParamDict = new Dictionary<string, string>();
        }
        /// <summary>
        /// Empty by default; ParamDict stays null unless an override or a caller sets it.
        /// </summary>
        public virtual void InitParamDict()
        {

        }
    }
}
