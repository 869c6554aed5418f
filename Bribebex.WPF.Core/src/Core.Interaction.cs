/*
 * Carries requests from view models to views, and logs the commands that were executed. A request
 * raises its Raised event with a context and with a callback wrapped so the handler need not know
 * the context. An InteractionRequestTrigger in the view listens for that event on its SourceObject
 * and lets go of the source while the view is unloaded. CommandRecord queues sender and parameter
 * pairs, and one background task started by its static constructor drains the queue, logging
 * through UcfContext.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;

namespace Bribebex.WPF.Core {
    public class InteractionRequest : IInteractionRequest {
        /// <summary>
        /// The explicit interface event forwards to the public Raised event, so subscribers through
        /// IInteractionRequest and direct subscribers share one invocation list.
        /// </summary>
        event EventHandler<InteractionRequestEventArgs> IInteractionRequest.Raised { add { Raised += value; } remove { Raised -= value; } }
        public event EventHandler<InteractionRequestEventArgs> Raised;

        public void Raise() {
            Raise(null);
        }

        public void Raise(object context) {
            Raise(context, c => { });
        }

        public void Raise(object context, Action<object> callback) {
            // The event is raised through Execute.OnUIThread, and calling Callback() passes the
            // original context back: Raise(dlg, c => Save(c)) runs Save(dlg).
            Execute.OnUIThread(() => Raised?.Invoke(this, new InteractionRequestEventArgs(context, () => callback(context))));
        }

    }

    public class InteractionRequestEventArgs : System.EventArgs {
        public InteractionRequestEventArgs(object context, Action callback) {
            Context = context;
            Callback = callback;
        }

        public object Context { get; set; }

        public Action Callback { get; private set; }
    }


    public class InteractionRequest<T> : IInteractionRequest {
        event EventHandler<InteractionRequestEventArgs> IInteractionRequest.Raised { add { Raised += value; } remove { Raised -= value; } }
        public event EventHandler<InteractionRequestEventArgs> Raised;

        public void Raise() {
            Raise(default(T));
        }

        public void Raise(T context) {
            Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback) {
            // Unlike the non-generic Raise, this calls subscribers directly on the calling thread.
            Raised?.Invoke(this, new InteractionRequestEventArgs(context, () => callback(context)));
        }
    }

    public class InteractionRequestTrigger : System.Windows.Interactivity.EventTrigger {
        private object savedSourceObject;
        protected override string GetEventName() { return "Raised"; }

        protected override void OnAttached() {
            base.OnAttached();
            var view = AssociatedObject as FrameworkElement;
            if (view != null) {
                view.Loaded += OnLoaded;
                view.Unloaded += OnUnloaded;
            }
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            var view = AssociatedObject as FrameworkElement;
            if (view != null) {
                view.Loaded -= OnLoaded;
                view.Unloaded -= OnUnloaded;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e) {
            // Saving and clearing SourceObject on unload stops the trigger from reacting to
            // requests while the view is out of the tree.
            savedSourceObject = SourceObject;
            SourceObject = null;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            // The saved source is restored only if nothing set a new SourceObject while the view
            // was unloaded, so a source set in the meantime is kept.
            if (SourceObject == null && savedSourceObject != null) {
                SourceObject = savedSourceObject;
            }
        }

    }

    public static class CommandRecord {

        private static BlockingCollection<Tuple<object, object>> blockingCollection = new BlockingCollection<Tuple<object, object>>();

        static CommandRecord() {
            InitCommandRecord();
        }

        private static void InitCommandRecord() {
            Task.Run(() => {
                // GetConsumingEnumerable blocks until items arrive, so this loop waits for each
                // record; catching per record keeps one failure from ending the consumer.
                foreach (var record in blockingCollection.GetConsumingEnumerable()) {
                    try {
                        RecordFunction(record.Item1, record.Item2);
                    } catch (Exception e) {
                        UcfContext.LogException(e, "Record command failed");
                    }
                }
            });
        }

        private static void RecordFunction(object sender, object parameter) {
            string param = "";
            if (parameter != null) {
                // Only the parameter's type name is logged, appended straight after the method
                // name, so Save with a string parameter gives <SaveSystem.String>.
                param = parameter.GetType().FullName;
            }
            if (sender != null) {

                FieldInfo[] fieldInfos = sender.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
                foreach (var fieldInfo in fieldInfos) {

                    if (fieldInfo.FieldType == typeof(Action)) { // Action
                        var action = fieldInfo.GetValue(sender) as Action;
                        UcfContext.LogInfo($"Executed command [ <{action.Method.Name}{param}> of {action.Method.ReflectedType} ]", "Command");
                    } else if (typeof(Delegate).IsAssignableFrom(fieldInfo.FieldType)) {
                        var command = fieldInfo.GetValue(sender) as Delegate;
                        // Other delegate fields are logged only when their delegate type name
                        // starts with '<'; null fields are skipped.
                        if (command != null && command.GetType().Name.StartsWith("<")) {
                            UcfContext.LogInfo($"Executed command [ <{command.Method.Name}{param}> of {command.Method.DeclaringType.FullName} ]", "Command");
                        }
                    }
                }
            } else {
                UcfContext.LogInfo("Executed command [ AnonymousDelegate ]", "Command");
            }
        }

        public static void AddCommandRecord(object sender, object parameter) {
            // Callers only enqueue, and the reflection and logging happen on the background task.
            blockingCollection.Add(new Tuple<object, object>(sender, parameter));
        }

    }

}
