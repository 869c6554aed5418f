/*
 * Has no fields beyond the user it passes on to Request.
 */
namespace Bribebex.TradeApi;

public class RiskSettingQryRequest : Request
{
	public RiskSettingQryRequest(IUser user)
		: base(user)
	{
	}
}
