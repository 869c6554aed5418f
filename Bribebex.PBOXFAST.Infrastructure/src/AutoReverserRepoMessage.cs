/*
 * Message whose only payload is the boolean IsStart flag.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class AutoReverserRepoMessage : MessageBase
    {
        public bool IsStart { get; set; }
    }
}
