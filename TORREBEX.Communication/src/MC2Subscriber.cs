using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TORREBEX.Communication
{
    public delegate void OnReceivedPubMsgEventHandler(int subscribeId, byte[] data, SubscribeRecvData recvData);

    /// <summary>A topic and the "key=value" filter of its pushes.</summary>
    public class MC2SubscribeParameter
    {
        private readonly List<KeyValuePair<string, string>> filters = new List<KeyValuePair<string, string>>();

        public string TopicName { get; set; }

        public void SetFilter(string key, string value)
        {
            filters.RemoveAll(f => f.Key == key);
            filters.Add(new KeyValuePair<string, string>(key, value ?? ""));
        }

        /// <summary>"key=value;key=value" as UTF-8.</summary>
        public byte[] FilterRaw => Encoding.UTF8.GetBytes(string.Join(";", filters.Select(f => f.Key + "=" + f.Value)));
    }

    /// <summary>A topic subscribed, as the subscriber keeps it for subscribing again.</summary>
    public class MC2SubscribedTopic
    {
        public int SubscribeId { get; internal set; }
        public string TopicName { get; internal set; }
        public byte[] FilterRaw { get; internal set; }
    }

    /// <summary>What came with a push besides its body.</summary>
    public class SubscribeRecvData
    {
        public string TopicName { get; internal set; }
        public byte[] FilterRaw { get; internal set; }
    }

    public interface IMC2Subscriber
    {
        string Name { get; }
        event OnReceivedPubMsgEventHandler OnPublished;
        int Subscribe(MC2SubscribeParameter parameter, int timeout);
        void CancelSubscribe();
    }

    /// <summary>
    /// Push subscriptions over its handler's T2 connection. Subscribing a topic with the same filter
    /// again replaces the earlier subscription. When the handler connects again, the subscriber moves
    /// to the new connection and subscribes its topics there again.
    /// </summary>
    public class MC2Subscriber : IMC2Subscriber, IDisposable
    {
        private readonly T2DataHandler handler;
        private T2Sdk.T2Connection connection;
        private readonly int timeout;
        private readonly ConcurrentDictionary<int, MC2SubscribedTopic> topics = new ConcurrentDictionary<int, MC2SubscribedTopic>();

        internal MC2Subscriber(string name, T2DataHandler handler, T2Sdk.T2Connection connection, int timeout)
        {
            Name = name;
            this.handler = handler;
            this.connection = connection;
            this.timeout = timeout;
            connection.Pushed += OnPushed;
            handler.Reconnected += Relink;
        }

        public string Name { get; private set; }
        public event OnReceivedPubMsgEventHandler OnPublished;
        public IEnumerable<MC2SubscribedTopic> SubscribedTopics => topics.Values.ToList();

        public int Subscribe(MC2SubscribeParameter parameter, int timeout) => Subscribe(parameter.TopicName, parameter.FilterRaw, timeout, true);

        private int Subscribe(string topicName, byte[] raw, int timeout, bool always)
        {
            var request = new T2Sdk.T2Message { Kind = T2Sdk.T2MessageKind.Subscribe };
            request.SetString(T2Sdk.T2Message.TagTopic, topicName);
            request.SetString(T2Sdk.T2Message.TagFilter, Encoding.UTF8.GetString(raw));
            var answer = Send(request, timeout);
            int id = answer.GetInt(T2Sdk.T2Message.TagSubscribeId, 0);
            // Subscribing again after a reconnection, an answer that names no subscription leaves the topic as it stood.
            if (!always && id == 0) return id;
            foreach (var old in topics.Values.Where(t => t.TopicName == topicName && t.FilterRaw.SequenceEqual(raw)).ToList())
            {
                topics.TryRemove(old.SubscribeId, out _);
            }
            topics[id] = new MC2SubscribedTopic { SubscribeId = id, TopicName = topicName, FilterRaw = raw };
            return id;
        }

        /// <summary>
        /// Moves to the handler's new connection, and subscribes each topic there again: the subscriptions
        /// of the connection before ended with it. A topic that fails stays listed for the next try.
        /// </summary>
        private void Relink(T2Sdk.T2Connection next)
        {
            connection.Pushed -= OnPushed;
            connection = next;
            next.Pushed += OnPushed;
            foreach (var topic in topics.Values.ToList())
            {
                try
                {
                    Subscribe(topic.TopicName, topic.FilterRaw, timeout, false);
                }
                catch (T2CommunicationException)
                {
                }
            }
        }

        public void CancelSubscribe()
        {
            foreach (var id in topics.Keys.ToList())
            {
                if (!topics.TryRemove(id, out _) || !connection.Connected) continue;
                var request = new T2Sdk.T2Message { Kind = T2Sdk.T2MessageKind.Unsubscribe };
                request.SetInt(T2Sdk.T2Message.TagSubscribeId, id);
                Send(request, timeout);
            }
        }

        private T2Sdk.T2Message Send(T2Sdk.T2Message request, int wait)
        {
            T2Sdk.T2Message answer;
            try
            {
                answer = connection.SendReceive(request, wait);
            }
            catch (Exception ex)
            {
                throw new T2CommunicationException(0, -1, -1, ex.Message);
            }
            if (answer.ReturnCode != 0) throw new T2CommunicationException(0, answer.ReturnCode, answer.ErrorNo, answer.ErrorInfo);
            return answer;
        }

        private void OnPushed(T2Sdk.T2Message push)
        {
            int id = push.GetInt(T2Sdk.T2Message.TagSubscribeId, 0);
            if (!topics.ContainsKey(id)) return;
            OnPublished?.Invoke(id, push.Body, new SubscribeRecvData
            {
                TopicName = push.GetString(T2Sdk.T2Message.TagTopic, 0),
                FilterRaw = Encoding.UTF8.GetBytes(push.GetString(T2Sdk.T2Message.TagFilter, 0))
            });
        }

        public void Dispose()
        {
            handler.Reconnected -= Relink;
            connection.Pushed -= OnPushed;
            topics.Clear();
        }
    }
}
