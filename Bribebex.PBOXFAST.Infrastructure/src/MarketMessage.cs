/*
 * Status event published by MarketProcess: helper down with a reason, or reconnected.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class MarketMessage : MessageBase
    {
        public bool IsProcessDown { get; set; }

        public string ErrorInfo { get; set; }
    }
}
