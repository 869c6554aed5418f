/*
 * Gives split its own response type, with every member inherited from EntrustResponse.
 */
namespace Bribebex.TradeApi
{
    public class AHFundSplitResponse : EntrustResponse
    {
    }
}
