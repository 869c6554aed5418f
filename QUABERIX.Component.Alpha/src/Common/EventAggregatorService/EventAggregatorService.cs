/*
 * Keeps one shared instance per event type. GetEvent builds a TEventType on the first request,
 * stores it under its Type, and returns that same object on every later call.
 */
using System;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.Common.EventAggregatorService
{
   public class EventAggregatorService:IEventAggregatorService
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            // The lock covers both the lookup and the insert, so two threads asking at once cannot
            // create two instances.
            lock (events)
            {
                var type = typeof(TEventType);
                if (events.ContainsKey(type))
                {
                    return (TEventType)events[type];
                }
                var enevtBase = new TEventType();
                events[typeof(TEventType)] = enevtBase;
                return enevtBase;
            }
        }
    }
}
