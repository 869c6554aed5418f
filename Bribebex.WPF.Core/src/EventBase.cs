using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Base of the events handed out by <see cref="EventAggregator"/>: holds the subscriptions.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// Context of the UI thread, used by subscriptions that ask for ThreadOption.UIThread.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return subscriptions; }
        }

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
        /// whose subscriber is gone.
        /// </summary>
        protected List<Delegate> PruneAndReturnStrategies()
        {
            var strategies = new List<Delegate>();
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

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                var subscription = subscriptions.FirstOrDefault(s => s.SubscriptionToken == token);
                if (subscription != null)
                    subscriptions.Remove(subscription);
            }
        }
    }
}
