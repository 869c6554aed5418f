/*
 * Common base for the messages: Source holds the sender as an untyped object, GroupId a numeric
 * group.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
    public abstract class MessageBase
    {
        public object Source { get; set; }
        public int GroupId { get; set; }
    }
}
