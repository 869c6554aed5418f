/*
 * A distinct reply type that declares no members and uses only Response's.
 */
namespace Bribebex.TradeApi
{
    public class FutuSubmitSystemInfoResponse : Response
    {
    }
}
