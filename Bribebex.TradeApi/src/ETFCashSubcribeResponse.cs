/*
 * Declares a type adding no members beyond those of EntrustResponse.
 */
namespace Bribebex.TradeApi
{
	public class ETFCashSubcribeResponse : EntrustResponse
	{
	}
}
