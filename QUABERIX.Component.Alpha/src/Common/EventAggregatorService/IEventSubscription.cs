/*
 * A subscription exposes its settable SubscriptionToken and, through GetExecutionStrategy, an
 * Action<object> to run.
 */
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using System;

namespace QUABERIX.Component.Alpha.Common.EventAggregatorService
{
    public interface IEventSubscription
    {
        SubscriptionToken SubscriptionToken { get; set; }

        Action<object> GetExecutionStrategy();
    }
}
