/*
 * Two subscription variants differ only in where the action runs: one queues it on the thread
 * pool, the other posts it to a given SynchronizationContext. Both pass false as the base
 * constructor's third argument.
 */
using System;
using System.Threading;

namespace Bribebex.WPF.Core
{
    public class BackgroundEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        public BackgroundEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
            : base(actionReference, filterReference, false)
        {
        }

        public override void InvokeAction(Action<TPayload> action, TPayload payload)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            // The call returns at once, so an exception thrown by action is raised on a pool
            // thread, not to the publisher.
            ThreadPool.QueueUserWorkItem((o) =>
            {
                action(payload);
            });
        }
    }

    public class DispatcherEventSubscription<TPayload> : EventSubscription<TPayload>
    {
        private readonly SynchronizationContext context;
        public DispatcherEventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, SynchronizationContext context)
            : base(actionReference, filterReference, false)
        {
            this.context = context;
        }

        public override void InvokeAction(Action<TPayload> action, TPayload payload)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            // The payload travels as Post's state argument and is cast back inside the callback;
            // Post queues the call and returns without waiting.
            context.Post(o => action((TPayload)o), payload);
        }
    }
}
