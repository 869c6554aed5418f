using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// Hands each published message to every live subscriber that implements IHandle of the
    /// message's type; a publish that names handle IDs reaches only the subscribers with those IDs.
    /// Subscribers are held weakly.
    /// </summary>
    public class MessageAggregator
    {
        private class Entry
        {
            public WeakReference Target;
            public string HandleID;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public void Subscribe(object subscriber, string handleID = null)
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            lock (_entries)
            {
                if (_entries.Any(e => ReferenceEquals(e.Target.Target, subscriber)))
                    return;
                _entries.Add(new Entry { Target = new WeakReference(subscriber), HandleID = handleID });
            }
        }

        public void Unsubscribe(object subscriber)
        {
            lock (_entries)
            {
                _entries.RemoveAll(e => !e.Target.IsAlive || ReferenceEquals(e.Target.Target, subscriber));
            }
        }

        public void Publish<T>(T message, bool isAsync = false, string srcHandleID = null, params string[] targetHandleIDs)
        {
            List<object> targets;
            lock (_entries)
            {
                _entries.RemoveAll(e => !e.Target.IsAlive);
                targets = _entries
                    .Where(e => targetHandleIDs == null || targetHandleIDs.Length == 0 || targetHandleIDs.Contains(e.HandleID))
                    .Select(e => e.Target.Target)
                    .Where(t => t != null)
                    .ToList();
            }
            var messageType = message == null ? typeof(T) : message.GetType();
            foreach (var target in targets)
            {
                foreach (var handler in target.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>)
                                && i.GetGenericArguments()[0].IsAssignableFrom(messageType)))
                {
                    var method = handler.GetMethod("MsgHandle");
                    Action call = () => method.Invoke(target, new object[] { message, srcHandleID });
                    if (isAsync)
                        Task.Run(call);
                    else
                        call();
                }
            }
        }
    }
}
