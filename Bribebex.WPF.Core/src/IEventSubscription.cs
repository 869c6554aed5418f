/*
 * Pairs a subscription's token with the delegate that serves as its execution strategy.
 */
using System;
using System.Windows.Threading;

namespace Bribebex.WPF.Core {
    public interface IEventSubscription {
        SubscriptionToken SubscriptionToken { get; set; }
        Delegate GetExecutionStrategy();
    }
}
