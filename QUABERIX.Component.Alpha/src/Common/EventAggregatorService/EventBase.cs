using System;
using System.Collections.Generic;
using System.Linq;

namespace QUABERIX.Component.Alpha.Common.EventAggregatorService
{
    /// <summary>
    /// Base of the events handed out by EventAggregatorService: holds the subscriptions.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            if (eventSubscription == null)
                throw new ArgumentNullException(nameof(eventSubscription));
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (subscriptions)
            {
                subscriptions.Add(eventSubscription);
            }
            return eventSubscription.SubscriptionToken;
        }

        /// <summary>
        /// Returns the execution strategies in subscription order, and drops the subscriptions
        /// that give none.
        /// </summary>
        protected List<Action<object>> PruneAndReturnStrategies()
        {
            var strategies = new List<Action<object>>();
            lock (subscriptions)
            {
                foreach (var subscription in subscriptions.ToList())
                {
                    var strategy = subscription.GetExecutionStrategy();
                    if (strategy == null)
                        subscriptions.Remove(subscription);
                    else
                        strategies.Add(strategy);
                }
            }
            return strategies;
        }
    }
}
