/*
 * Adapts a typed callback to an untyped Action<object> so it can be stored and run alongside
 * callbacks of other message types.
 */
using System;

namespace QUABERIX.Component.Alpha.Common.EventAggregatorService.Event
{
    public class EventSubscription<TMessage> : IEventSubscription
    {
       private EventSubscription() { }
        public EventSubscription(Action<TMessage> action) { _action = action; }

        private Action<TMessage> _action;

        public SubscriptionToken SubscriptionToken { get; set; }

        public Action<object> GetExecutionStrategy()
        {
            return (argument) =>
            {
                TMessage actionArgument = default(TMessage);
                // A null argument reaches the callback as default(TMessage), e.g. 0 for int.
                if (argument != null)
                {
                    // A non-null argument of another type throws InvalidCastException here.
                    actionArgument = (TMessage)argument;
                }
                _action(actionArgument);
            };
        }
    }
 }
