/*
 * Entrust response type that adds no members, using only what EntrustResponse declares.
 */
namespace Bribebex.TradeApi
{
    public class SecuBprEntrustResponse : EntrustResponse
    {
    }
}
