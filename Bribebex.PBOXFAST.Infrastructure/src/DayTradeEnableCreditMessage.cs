/*
 * Message whose only payload is the boolean IsCredit flag.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class DayTradeEnableCreditMessage : MessageBase
    {
        public bool IsCredit { get; set; }
    }
}
