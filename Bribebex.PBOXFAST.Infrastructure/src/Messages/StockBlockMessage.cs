/*
 * Declares a message type that has no members and no base class.
 */
namespace Bribebex.PBOXFAST.Infrastructure.Messages
{
    public class StockBlockMessage
    {
        
    }
}
