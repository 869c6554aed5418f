/*
 * Declares no members, so every field comes from the inherited EntrustResponse.
 */
namespace Bribebex.TradeApi
{
    public class BondTradeRelconfirmResponse : EntrustResponse
    {
    }
}
