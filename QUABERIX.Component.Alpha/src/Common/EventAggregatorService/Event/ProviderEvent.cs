/*
 * Subscribe wraps each typed callback in an EventSubscription and registers it with the base
 * class, and Publish passes the payload to every strategy the base class returns.
 */
using System;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.Common.EventAggregatorService.Event
{
    public class ProviderEvent<TMessage> : EventBase
    {
        public virtual SubscriptionToken Subscribe(Action<TMessage> action)
        {
           return InternalSubscribe(new EventSubscription<TMessage>(action));
        }

        public virtual void Publish(TMessage payload)
        {
            List<Action<Object>> executionStrategies = PruneAndReturnStrategies();

            foreach (Action<Object> executionStrategy in executionStrategies)
            {
                // Callbacks added through Subscribe cast this payload back to TMessage.
                executionStrategy(payload);
            }
        }
    }
}
