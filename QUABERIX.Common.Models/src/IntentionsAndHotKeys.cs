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

namespace QUABERIX.Common.Models.Consts
{
    /// <summary>
    /// Resource keys of the ranking's segment lists; each value is the key's own name. Nothing in
    /// this version binds or reads the lists they fill, so no value reaches the quote server.
    /// </summary>
    public static class ResourceKeys
    {
        public const string QuoteCodeCYB = "QuoteCodeCYB";
        public const string QuoteCodeHSFSFYZHY2 = "QuoteCodeHSFSFYZHY2";
        public const string QuoteCodeHSJY = "QuoteCodeHSJY";
        public const string QuoteCodeKCB = "QuoteCodeKCB";
        public const string QuoteCodeRankCYB = "QuoteCodeRankCYB";
        public const string QuoteCodeRankHSJY = "QuoteCodeRankHSJY";
        public const string QuoteCodeRankKCB = "QuoteCodeRankKCB";
        public const string QuoteCodeRankSHJY = "QuoteCodeRankSHJY";
        public const string QuoteCodeRankSZJY = "QuoteCodeRankSZJY";
        public const string QuoteCodeRankZXB1 = "QuoteCodeRankZXB1";
        public const string QuoteCodeRankZXB2 = "QuoteCodeRankZXB2";
        public const string QuoteCodeRankZxbfhfwz = "QuoteCodeRankZxbfhfwz";
        public const string QuoteCodeSHJY = "QuoteCodeSHJY";
        public const string QuoteCodeSHJYJR = "QuoteCodeSHJYJR";
        public const string QuoteCodeSZJY = "QuoteCodeSZJY";
        public const string QuoteCodeSZJYJR = "QuoteCodeSZJYJR";
        public const string QuoteCodeSZJYSanWuGuiHua = "QuoteCodeSZJYSanWuGuiHua";
        public const string QuoteCodeZXB1 = "QuoteCodeZXB1";
        public const string QuoteCodeZXB2 = "QuoteCodeZXB2";
        public const string QuoteCodeZXB3 = "QuoteCodeZXB3";
        public const string QuoteCodeZXB5 = "QuoteCodeZXB5";
        public const string QuoteCodeZXB6 = "QuoteCodeZXB6";
        public const string QuoteCodeZXB7 = "QuoteCodeZXB7";
        public const string QuoteCodeZXB8 = "QuoteCodeZXB8";
        public const string QuoteCodeZXB9 = "QuoteCodeZXB9";
        public const string QuoteCodeZhuanJingSha = "QuoteCodeZhuanJingSha";
        public const string QuoteCodeZhuanJingTe = "QuoteCodeZhuanJingTe";
        public const string QuoteKZZHuo = "QuoteKZZHuo";
        public const string QuoteKZZHuoB = "QuoteKZZHuoB";
        public const string QuoteKZZShen = "QuoteKZZShen";
        public const string QuoteKZZShenB = "QuoteKZZShenB";
    }

    /// <summary>
    /// Names of the quote components in a view (compare-only: matched against element names;
    /// each value is the member's own name).
    /// </summary>
    public static class AssemblyResource
    {
        public const string QUABERIXQuoteRanking = "QUABERIXQuoteRanking";
    }
}

namespace QUABERIX.Common.Models
{
    /// <summary>图表右键菜单中的选项</summary>
    public enum MenuItemType
    {
        RightRecovery
    }
}
