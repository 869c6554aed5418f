using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Xunit;

namespace PTrade.Tests.WPFCore
{
    // Each subscriber gets the payload on the thread option it asked for: the publishing thread,
    // a pool thread, or the UI thread's context captured when the aggregator was made.
    public class EventAggregatorTests
    {
        public class Message
        {
            public int Value { get; set; }
        }

        private sealed class RecordingContext : SynchronizationContext
        {
            public readonly List<object> Posted = new List<object>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Posted.Add(state);
                d(state);
            }
        }

        [Fact]
        public void PublisherThreadSubscriberRunsOnThePublishingThread()
        {
            var aggregator = new EventAggregator();
            int? thread = null;
            aggregator.GetEvent<PubSubEvent<Message>>().Subscribe(m => thread = Thread.CurrentThread.ManagedThreadId);

            aggregator.GetEvent<PubSubEvent<Message>>().Publish(new Message());

            Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
        }

        [Fact]
        public void BackgroundThreadSubscriberRunsOnAnotherThread()
        {
            var aggregator = new EventAggregator();
            var received = new TaskCompletionSource<int>();
            aggregator.GetEvent<PubSubEvent<Message>>().Subscribe(m => received.SetResult(Thread.CurrentThread.ManagedThreadId), ThreadOption.BackgroundThread);

            aggregator.GetEvent<PubSubEvent<Message>>().Publish(new Message());

            Assert.True(received.Task.Wait(5000));
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, received.Task.Result);
        }

        [Fact]
        public void UIThreadSubscriberIsPostedToTheCapturedContext()
        {
            var previous = SynchronizationContext.Current;
            var context = new RecordingContext();
            SynchronizationContext.SetSynchronizationContext(context);
            EventAggregator aggregator;
            try
            {
                aggregator = new EventAggregator();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
            var message = new Message();
            Message received = null;
            aggregator.GetEvent<PubSubEvent<Message>>().Subscribe(m => received = m, null, ThreadOption.UIThread);

            Task.Run(() => aggregator.GetEvent<PubSubEvent<Message>>().Publish(message)).Wait();

            Assert.Same(message, received);
            Assert.Equal(new object[] { message }, context.Posted);
        }

        [Fact]
        public void UIThreadNeedsAnAggregatorMadeOnTheUIThread()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            var aggregator = new EventAggregator();
            SynchronizationContext.SetSynchronizationContext(previous);
            Assert.Throws<InvalidOperationException>(() => aggregator.GetEvent<PubSubEvent<Message>>().Subscribe(m => { }, ThreadOption.UIThread));
        }

        [Fact]
        public void FilterAndUnsubscribeDecideWhoReceives()
        {
            var aggregator = new EventAggregator();
            var evens = new List<int>();
            var all = new List<int>();
            var e = aggregator.GetEvent<PubSubEvent<Message>>();
            e.Subscribe(m => evens.Add(m.Value), m => m.Value % 2 == 0);
            var token = e.Subscribe(m => all.Add(m.Value));
            Action<Message> named = m => all.Add(-m.Value);
            e.Subscribe(named);

            e.Publish(new Message { Value = 1 });
            e.Publish(new Message { Value = 2 });
            e.Unsubscribe(token);
            e.Unsubscribe(named);
            e.Publish(new Message { Value = 4 });

            Assert.Same(e, aggregator.GetEvent<PubSubEvent<Message>>());
            Assert.Equal(new[] { 2, 4 }, evens);
            Assert.Equal(new[] { 1, -1, 2, -2 }, all);
        }

        [Fact]
        public void PublishAsyncCompletesAfterBackgroundSubscribersHaveRun()
        {
            var aggregator = new EventAggregator();
            var done = false;
            aggregator.GetEvent<PubSubEvent<Message>>().Subscribe(m => { Thread.Sleep(200); done = true; }, ThreadOption.BackgroundThread);

            aggregator.GetEvent<PubSubEvent<Message>>().PublishAsync(new Message()).Wait(5000);

            Assert.True(done);
        }
    }
}
