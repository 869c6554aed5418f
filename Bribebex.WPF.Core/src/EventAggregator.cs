/*
 * Keeps one event instance per event type, created lazily under a lock and given the
 * SynchronizationContext captured when the aggregator was built.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.WPF.Core
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly System.Threading.SynchronizationContext context;

        public EventAggregator()
        {
            // Captured once here, so the aggregator should be constructed on the thread whose
            // context its events must post to; Current can be null off a UI thread.
            context = System.Threading.SynchronizationContext.Current;
        }

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                var type = typeof(TEventType);
                if (events.ContainsKey(type))
                    return (TEventType)events[type];

                var e = new TEventType() { SynchronizationContext = context };
                events[typeof(TEventType)] = e;
                return e;
            }
        }
    }
}
