/*
 * Subclass of SecumEntrustResponse that adds no members, so it holds only inherited data.
 */
namespace Bribebex.TradeApi
{
    public class SecumApplyResponse : SecumEntrustResponse
    {
    }
}
