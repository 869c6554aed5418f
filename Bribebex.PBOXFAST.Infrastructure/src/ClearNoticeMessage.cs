/*
 * Message whose only payload is the MenuId string.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ClearNoticeMessage : MessageBase
    {
        public string MenuId { get; set; }
    }
}
