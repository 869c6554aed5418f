/*
 * A request with no parameters; its constructor only forwards the user to Request.
 */
namespace Bribebex.TradeApi;

public class RiskStockPromptInfoQryRequest : Request
{
	public RiskStockPromptInfoQryRequest(IUser user)
		: base(user)
	{
	}
}
