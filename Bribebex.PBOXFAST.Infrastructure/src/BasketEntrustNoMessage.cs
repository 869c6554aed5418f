/*
 * Message whose only payload is the EntrustNoStr string.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BasketEntrustNoMessage : MessageBase
    {
        public string EntrustNoStr { get; set; }
    }
}
