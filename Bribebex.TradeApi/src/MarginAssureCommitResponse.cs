/*
 * Separate response type for MarginAssureCommit, with all members inherited from EntrustResponse.
 */
namespace Bribebex.TradeApi
{
    public class MarginAssureCommitResponse : EntrustResponse
    {
    }
}
