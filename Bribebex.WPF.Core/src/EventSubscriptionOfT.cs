using System;
using System.Threading.Tasks;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// One subscriber of a <see cref="PubSubEvent{TPayload}"/>: its action and optional filter.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;
        private readonly bool synchronous;

        /// <param name="synchronous">true runs the action on the publishing thread, false on the thread pool.</param>
        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference, bool synchronous)
        {
            if (actionReference == null)
                throw new ArgumentNullException(nameof(actionReference));
            this.actionReference = actionReference;
            this.filterReference = filterReference;
            this.synchronous = synchronous;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)filterReference?.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// An Action&lt;TPayload&gt; that applies the filter and invokes the action, or null when the
        /// subscriber is gone.
        /// </summary>
        public virtual Delegate GetExecutionStrategy()
        {
            var action = Action;
            var filter = Filter;
            if (action == null || (filterReference != null && filter == null))
                return null;
            return new Action<TPayload>(payload =>
            {
                if (filter == null || filter(payload))
                    InvokeAction(action, payload);
            });
        }

        public virtual void InvokeAction(Action<TPayload> action, TPayload payload)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (synchronous)
                action(payload);
            else
                Task.Run(() => action(payload));
        }

        /// <summary>
        /// Delivers like the execution strategy and completes when the action has returned.
        /// </summary>
        internal Task InvokeAsync(TPayload payload)
        {
            var action = Action;
            var filter = Filter;
            if (action == null || (filter != null && !filter(payload)))
                return Task.CompletedTask;
            var done = new TaskCompletionSource<object>();
            InvokeAction(p =>
            {
                try
                {
                    action(p);
                    done.SetResult(null);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, payload);
            return done.Task;
        }
    }
}
