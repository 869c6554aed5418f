/*
 * An empty IResponse type; an instance carries no data beyond its type.
 */
namespace Bribebex.TradeApi
{
    public class LogoutResponse : IResponse
    {
    }
}
