/*
 * Gives merge its own response type, adding nothing to EntrustResponse.
 */
namespace Bribebex.TradeApi
{
    public class AHFundMergeResponse : EntrustResponse
    {
    }
}
