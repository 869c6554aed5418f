/*
 * Adds nothing to EntrustResponse and inherits every field it carries unchanged.
 */
namespace Bribebex.TradeApi
{
    public class BondTradeWithdrawEnterResponse : EntrustResponse
    {
    }
}
