using System;

namespace TORREBEX.WPF.Core
{
    /// <summary>
    /// What an event-to-command binding hands its command: the sender, the event's arguments and
    /// the binding's own parameter.
    /// </summary>
    public class ExCommandParameter
    {
        public object Sender { get; set; }

        public EventArgs EventArgs { get; set; }

        public object Parameter { get; set; }
    }
}
