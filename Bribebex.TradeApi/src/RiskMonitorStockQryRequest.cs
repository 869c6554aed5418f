/*
 * Carries no parameters of its own; only the user reaches the Request base.
 */
namespace Bribebex.TradeApi;

public class RiskMonitorStockQryRequest : Request
{
	public RiskMonitorStockQryRequest(IUser user)
		: base(user)
	{
	}
}
