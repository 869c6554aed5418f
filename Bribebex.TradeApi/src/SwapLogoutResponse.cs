/*
 * An empty logout reply type that implements IResponse and declares no members.
 */
namespace Bribebex.TradeApi
{
    public class SwapLogoutResponse : IResponse
    {
    }
}
