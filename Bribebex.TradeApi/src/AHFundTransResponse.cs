/*
 * A distinct response type for AHFundTrans, inheriting everything from EntrustResponse.
 */
namespace Bribebex.TradeApi
{
    public class AHFundTransResponse : EntrustResponse
    {
    }
}
