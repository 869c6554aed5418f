/*
 * Collects AbnormalBehaviorRiskTriggerInfo entries to save, in a list the constructor creates
 * empty so callers can add items right away.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi;

public class RiskTriggerInfoSaveRequest : Request
{
	private List<AbnormalBehaviorRiskTriggerInfo> _abnormalBehaviorRiskTriggerInfos;

	public List<AbnormalBehaviorRiskTriggerInfo> AbnormalBehaviorRiskTriggerInfos
	{
		get
		{
			return _abnormalBehaviorRiskTriggerInfos;
		}
		set
		{
			_abnormalBehaviorRiskTriggerInfos = value;
		}
	}

	public RiskTriggerInfoSaveRequest(IUser user)
		: base(user)
	{
		// Assigning through the setter later replaces this list, null included.
		AbnormalBehaviorRiskTriggerInfos = new List<AbnormalBehaviorRiskTriggerInfo>();
	}
}
