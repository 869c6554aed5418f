using System;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// An event carrying a payload of type TPayload, delivered to each subscriber on the thread
    /// it asked for.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, null, threadOption);
        }

        /// <summary>
        /// The subscriber is held until it unsubscribes. UIThread needs the aggregator to have
        /// been created on the UI thread.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, Predicate<TPayload> filter = null, ThreadOption option = ThreadOption.PublisherThread)
        {
            IDelegateReference actionReference = new DelegateReference(action, true);
            IDelegateReference filterReference = filter == null ? null : new DelegateReference(filter, true);
            EventSubscription<TPayload> subscription;
            switch (option)
            {
                case ThreadOption.UIThread:
                    if (SynchronizationContext == null)
                        throw new InvalidOperationException("订阅UIThread消息时，EventAggregator必须在UI线程上创建");
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, SynchronizationContext);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference, true);
                    break;
            }
            return InternalSubscribe(subscription);
        }

        public virtual void Publish(TPayload payload)
        {
            foreach (Action<TPayload> strategy in PruneAndReturnStrategies())
            {
                strategy(payload);
            }
        }

        /// <summary>
        /// Publishes and completes when every subscriber's action has returned on its own thread.
        /// </summary>
        public virtual Task PublishAsync(TPayload payload)
        {
            EventSubscription<TPayload>[] subscriptions;
            lock (Subscriptions)
            {
                subscriptions = Subscriptions.OfType<EventSubscription<TPayload>>().ToArray();
            }
            return Task.WhenAll(subscriptions.Select(s => s.InvokeAsync(payload)));
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (Subscriptions)
            {
                var subscription = Subscriptions.OfType<EventSubscription<TPayload>>().FirstOrDefault(s => s.Action == subscriber);
                if (subscription != null)
                    Subscriptions.Remove(subscription);
            }
        }
    }
}
