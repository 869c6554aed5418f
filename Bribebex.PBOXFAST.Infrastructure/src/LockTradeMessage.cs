/*
 * Carries only a lock flag and, unlike the other messages, has no Source or GroupId.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class LockTradeMessage
    {
        public bool IsLocked { get; set; }
    }
}
