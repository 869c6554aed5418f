/*
 * Message whose only payload is the FundAccount string.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BalanceUpdateMessage : MessageBase
    {
        public string FundAccount { get; set; }
    }
}
