/*
 * Declares no members beyond MessageBase, so only its type tells it apart from other messages.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    using Bribebex.TradeApi;
    public class DayTradeFundUpdateMessage : MessageBase
    {
    }
}
