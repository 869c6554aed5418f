/*
 * Returns events by type; the type must derive from EventBase and have a parameterless
 * constructor.
 */
namespace QUABERIX.Component.Alpha.Common.EventAggregatorService
{
    public interface IEventAggregatorService
    {
        TEventType GetEvent<TEventType>()
            where TEventType : EventBase, new();
    }
}
