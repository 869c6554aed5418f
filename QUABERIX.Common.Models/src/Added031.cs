using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace QUABERIX.Common.IntentionManager
{
    /// <summary>
    /// One entry of the browsing history: the page (menu, quote code, ...) the user opened.
    /// </summary>
    public class Intention
    {
        public object Symbol { get; set; }
    }

    /// <summary>
    /// Browsing history of the quote pages: each page pushes itself when opened, and the key
    /// registered on a window goes back one entry.
    /// </summary>
    public static class IntentionManagerContext
    {
        private static readonly Stack<Intention> _history = new Stack<Intention>();

        public static void Push(Intention intention)
        {
            lock (_history)
            {
                _history.Push(intention);
            }
        }

        /// <summary>
        /// Pressing the key in the window drops the current entry and hands the previous one (null
        /// when there is none) to goBack.
        /// </summary>
        public static void Register(Window window, Key key, Action<Intention> goBack)
        {
            window.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key != key)
                {
                    return;
                }
                goBack(Back());
            };
        }

        private static Intention Back()
        {
            lock (_history)
            {
                if (_history.Count > 0)
                {
                    _history.Pop();
                }
                return _history.Count > 0 ? _history.Peek() : null;
            }
        }
    }
}

namespace QUABERIX.Common.Keys
{
    /// <summary>
    /// What a hot key hands to its command: the topic and value it was registered with.
    /// </summary>
    public class KeyCommandParameter
    {
        public string Topic { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// The callback of a hot key; it returns true to pass the key on to the other handlers.
    /// </summary>
    public class RegisterKeyCommand
    {
        private readonly Func<KeyCommandParameter, bool> _execute;

        public RegisterKeyCommand(Func<KeyCommandParameter, bool> execute)
        {
            _execute = execute;
        }

        public bool Execute(KeyCommandParameter parameter)
        {
            return _execute(parameter);
        }
    }

    /// <summary>
    /// Hot keys of a view: a key press inside the view that matches a registered gesture runs its
    /// command; a topic registered again on the same view replaces the earlier registration.
    /// </summary>
    public static class HotKeyManager
    {
        private static readonly Dictionary<UIElement, Dictionary<string, KeyEventHandler>> _handlers = new Dictionary<UIElement, Dictionary<string, KeyEventHandler>>();

        public static void RegisterHotKey(string topic, string value, UIElement view, RegisterKeyCommand command, KeyGesture gesture)
        {
            Dictionary<string, KeyEventHandler> topics;
            if (!_handlers.TryGetValue(view, out topics))
            {
                topics = new Dictionary<string, KeyEventHandler>();
                _handlers[view] = topics;
            }
            KeyEventHandler old;
            if (topics.TryGetValue(topic, out old))
            {
                view.PreviewKeyDown -= old;
            }
            KeyEventHandler handler = (sender, e) =>
            {
                if (!e.Handled && gesture.Matches(sender, e))
                {
                    e.Handled = !command.Execute(new KeyCommandParameter { Topic = topic, Value = value });
                }
            };
            topics[topic] = handler;
            view.PreviewKeyDown += handler;
        }
    }
}
