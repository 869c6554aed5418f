/*
 * Implements IResponse with no members, so instances carry no data beyond their type.
 */
namespace Bribebex.TradeApi
{
    public class ClientRightAddResponse : IResponse
    {
    }
}
