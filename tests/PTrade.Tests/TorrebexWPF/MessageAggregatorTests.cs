using System.Collections.Generic;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.TorrebexWPF
{
    // The shell publishes a theme change through UcfContext.EventAggregator; each subscriber that
    // handles the message type gets it, and a publish naming handle IDs reaches only those.
    public class MessageAggregatorTests
    {
        public class ThemeMessage
        {
            public string ThemeName { get; set; }
        }

        private class Subscriber : IHandle<ThemeMessage>, IHandle<string>
        {
            public readonly List<string> Received = new List<string>();

            public void MsgHandle(ThemeMessage value, string srcHandleID = null)
            {
                Received.Add(value.ThemeName + "|" + srcHandleID);
            }

            public void MsgHandle(string value, string srcHandleID = null)
            {
                Received.Add("text:" + value);
            }
        }

        [Fact]
        public void PublishReachesEachSubscriberThatHandlesTheMessageType()
        {
            var aggregator = new MessageAggregator();
            var first = new Subscriber();
            var second = new Subscriber();
            aggregator.Subscribe(first);
            aggregator.Subscribe(second, null);

            aggregator.Publish(new ThemeMessage { ThemeName = "Black" }, false, null, new string[0]);

            Assert.Equal(new[] { "Black|" }, first.Received);
            Assert.Equal(new[] { "Black|" }, second.Received);
        }

        [Fact]
        public void TargetedPublishSkipsOtherHandleIdsAndUnsubscribedHandlers()
        {
            var aggregator = new MessageAggregator();
            var target = new Subscriber();
            var other = new Subscriber();
            var gone = new Subscriber();
            aggregator.Subscribe(target, "quote");
            aggregator.Subscribe(other, "trade");
            aggregator.Subscribe(gone, "quote");
            aggregator.Unsubscribe(gone);

            aggregator.Publish("refresh", false, "shell", "quote");

            Assert.Equal(new[] { "text:refresh" }, target.Received);
            Assert.Empty(other.Received);
            Assert.Empty(gone.Received);
        }
    }
}
