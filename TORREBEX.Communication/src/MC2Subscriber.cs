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
    /// Push subscriptions over a T2 connection. Subscribing a topic with the same filter again
    /// replaces the earlier subscription.
    /// </summary>
    public class MC2Subscriber : IMC2Subscriber, IDisposable
    {
        private readonly T2Sdk.T2Connection connection;
        private readonly int timeout;
        private readonly ConcurrentDictionary<int, MC2SubscribedTopic> topics = new ConcurrentDictionary<int, MC2SubscribedTopic>();

        internal MC2Subscriber(string name, T2Sdk.T2Connection connection, int timeout)
        {
            Name = name;
            this.connection = connection;
            this.timeout = timeout;
            connection.Pushed += OnPushed;
        }

        public string Name { get; private set; }
        public event OnReceivedPubMsgEventHandler OnPublished;
        public IEnumerable<MC2SubscribedTopic> SubscribedTopics => topics.Values.ToList();

        public int Subscribe(MC2SubscribeParameter parameter, int timeout)
        {
            var raw = parameter.FilterRaw;
            var request = new T2Sdk.T2Message { Kind = T2Sdk.T2MessageKind.Subscribe };
            request.SetString(T2Sdk.T2Message.TagTopic, parameter.TopicName);
            request.SetString(T2Sdk.T2Message.TagFilter, Encoding.UTF8.GetString(raw));
            var answer = Send(request, timeout);
            foreach (var old in topics.Values.Where(t => t.TopicName == parameter.TopicName && t.FilterRaw.SequenceEqual(raw)).ToList())
            {
                topics.TryRemove(old.SubscribeId, out _);
            }
            int id = answer.GetInt(T2Sdk.T2Message.TagSubscribeId, 0);
            topics[id] = new MC2SubscribedTopic { SubscribeId = id, TopicName = parameter.TopicName, FilterRaw = raw };
            return id;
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
            connection.Pushed -= OnPushed;
            topics.Clear();
        }
    }
}
