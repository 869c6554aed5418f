// Stand-in for the servers behind the T2 SDK (trading counter, MC2 push): listens on this machine and
// answers each request by its function number from the counter's book (T2Counter, its accounts read
// from a data file); a function the counter does not answer is refused (ErrorNoFunction).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace T2Sdk
{
    public sealed class T2StandInServer : IDisposable
    {
        public const int ErrorNoFunction = 1001;
        public const int ErrorBadBody = 1002;
        public const int ErrorBadTopic = 1003;
        public const int ErrorBadAmount = 1004;

        private readonly TcpListener listener;
        private readonly ConcurrentDictionary<int, Subscription> subscriptions = new ConcurrentDictionary<int, Subscription>();
        private readonly ConcurrentDictionary<TcpClient, bool> clients = new ConcurrentDictionary<TcpClient, bool>();
        private int lastSubscribeId;
        /// <summary>The pushes of the request that this thread is answering, sent once it is answered, its order and deal returns, and those sent a moment later (its fills' deals, its cancels' order returns).</summary>
        [ThreadStatic] private static List<Action> held, returned, dealt;
        /// <summary>The order and deal returns of the requests answered, in order, each sent a moment after its answer: a counter
        /// answers an order at once, and its report and fill come back from the exchange later, once the caller holds the answer;
        /// then, on a queue of their own (dealing), the fills' deals and the cancels' order returns, each a moment after its request's
        /// other returns were sent.</summary>
        private readonly BlockingCollection<(DateTime Due, List<Action> Pushes, List<Action> Deals)> answered = new BlockingCollection<(DateTime, List<Action>, List<Action>)>(),
            dealing = new BlockingCollection<(DateTime, List<Action>, List<Action>)>();
        private static readonly TimeSpan ExchangeTime = TimeSpan.FromMilliseconds(100);

        private sealed class Subscription
        {
            public NetworkStream Stream;
            public string Topic;
            public Dictionary<string, string> Filter;
            /// <summary>A business subscription's issue type (a request's item 53, its topic): its pushes are business messages of that issue type.</summary>
            public int IssueType;
        }

        /// <summary>Listens on the loopback address; port 0 takes a free port. Its accounts come from the data
        /// file, by default the one beside the stand-in (T2StandIn.ini).</summary>
        public T2StandInServer(int port = 0, string dataFile = null)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            // A fixed port is taken again at once, while the last run's closed connections linger.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            Counter = new T2Counter(dataFile ?? Path.Combine(Path.GetDirectoryName(new Uri(typeof(T2StandInServer).Assembly.CodeBase).LocalPath), T2Counter.DataFile));
            // What the counter pushes (a T+0 scheme's orders and fills, an order's returns) goes to the subscribers of
            // its topic; what it pushes as it answers a request goes after the answer, as a counter answers first, an order's
            // and its deal's returns a moment later, a fill's deal a moment after its order's booking, a cancel's order return
            // a moment after its cancel deal.
            Counter.Pushed += (topic, fields, body) => Hold(held, topic, fields, body);
            Counter.Returned += (topic, fields, body, later) => Hold(later ? dealt : returned, topic, fields, body);
            foreach (var queue in new[] { answered, dealing })
            {
                new Thread(() =>
                {
                    foreach (var (due, pushes, deals) in queue.GetConsumingEnumerable())
                    {
                        if (due > DateTime.UtcNow) Thread.Sleep(due - DateTime.UtcNow);
                        pushes.ForEach(push => push());
                        if (deals.Count > 0) dealing.Add((DateTime.UtcNow + ExchangeTime, deals, new List<Action>()));
                    }
                    if (queue == answered) dealing.CompleteAdding();
                }) { IsBackground = true, Name = "T2 stand-in pushes" }.Start();
            }
        }

        private void Hold(List<Action> pushes, string topic, IDictionary<string, string> fields, byte[] body)
        {
            if (pushes != null) pushes.Add(() => Publish(topic, fields, body));
            else Publish(topic, fields, body);
        }

        /// <summary>The counter's book: its accounts, orders, deals and holdings.</summary>
        public T2Counter Counter { get; }

        /// <summary>Runs the stand-in until Enter is pressed or the process ends: T2Sdk.exe [data file] [port], port 9002 by default.</summary>
        public static void Main(string[] args)
        {
            using (var server = new T2StandInServer(args.Length > 1 ? int.Parse(args[1]) : 9002, args.Length > 0 ? args[0] : null).Start())
            {
                Console.WriteLine("T2 stand-in server on " + server.Address);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>The value for a connection's server list.</summary>
        public string Address => "127.0.0.1:" + Port;

        public T2StandInServer Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "T2 stand-in server" }.Start();
            return this;
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    clients[client] = true;
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            try
            {
                T2Message request;
                while ((request = T2Message.ReadFrame(stream)) != null)
                {
                    var pushes = held = new List<Action>();
                    var returns = returned = new List<Action>();
                    var deals = dealt = new List<Action>();
                    T2Message answer;
                    try
                    {
                        answer = Answer(request, stream);
                    }
                    finally
                    {
                        held = returned = dealt = null;
                    }
                    T2Message.WriteFrame(stream, answer);
                    pushes.ForEach(push => push());
                    if (returns.Count + deals.Count > 0) answered.Add((DateTime.UtcNow + ExchangeTime, returns, deals));
                }
            }
            catch (Exception)
            {
            }
            foreach (var pair in subscriptions.Where(p => p.Value.Stream == stream).ToList()) subscriptions.TryRemove(pair.Key, out _);
            clients.TryRemove(client, out _);
            client.Close();
        }

        private T2Message Answer(T2Message request, NetworkStream stream)
        {
            var answer = request.CreateAnswer();
            answer.Body = null;
            switch (request.Kind)
            {
                case T2MessageKind.Subscribe:
                    var topic = request.GetString(T2Message.TagTopic, 0);
                    if (topic.Length == 0) return Error(answer, ErrorBadTopic, "The subscription names no topic.");
                    int id = Interlocked.Increment(ref lastSubscribeId);
                    subscriptions[id] = new Subscription { Stream = stream, Topic = topic, Filter = ParseFilter(request.GetString(T2Message.TagFilter, 0)) };
                    answer.SetInt(T2Message.TagSubscribeId, id);
                    return answer;
                case T2MessageKind.Unsubscribe:
                    subscriptions.TryRemove(request.GetInt(T2Message.TagSubscribeId, 0), out _);
                    return answer;
            }
            if (request.FunctionId <= 0) return Error(answer, ErrorNoFunction, "The request has no function number.");
            T2UnPacker fields;
            try
            {
                fields = new T2UnPacker(request.Body);
            }
            catch (Exception)
            {
                return Error(answer, ErrorBadBody, $"The body of function {request.FunctionId} is not a packet.");
            }
            if (!Counter.Answers(request.FunctionId)) return Error(answer, ErrorNoFunction, $"The counter has no function {request.FunctionId}.");
            try
            {
                answer.Body = Pack(Counter.Answer(request.FunctionId, fields));
                // A business subscription (FutuUFTApi.FutuSubscribe2's 620001) gets the connection the pushes of its issue
                // type for the fund account it names, once however often it is asked.
                int issueType = request.GetInt(T2Message.TagIssueType, 0);
                if (issueType != 0)
                {
                    var account = new Dictionary<string, string> { { "fund_account", new T2Request(fields).Str("fund_account") } };
                    if (!subscriptions.Values.Any(s => s.Stream == stream && s.IssueType == issueType && s.Filter.SequenceEqual(account)))
                    {
                        subscriptions[Interlocked.Increment(ref lastSubscribeId)] = new Subscription { Stream = stream, Topic = issueType.ToString(), Filter = account, IssueType = issueType };
                    }
                }
                return answer;
            }
            catch (T2Refusal refusal)
            {
                return Error(answer, refusal.ErrorNo, refusal.Message);
            }
            catch (Exception ex)
            {
                return Error(answer, ErrorBadBody, $"Function {request.FunctionId} could not be answered: {ex.Message}");
            }
        }

        /// <summary>Packs rows of the same fields, each typed by its first value. No rows are a packet
        /// that declares the return fields and holds no row (the callers take a body shorter than a
        /// packet with a field for no answer at all).</summary>
        internal static byte[] Pack(List<T2Row> rows)
        {
            var packer = new T2Packer(2);
            packer.BeginPack();
            foreach (var field in rows.Count > 0 ? rows[0] : new T2Row { { "F_RETURN_CODE", 0 }, { "F_RETURN_MSG", "" } })
            {
                var value = field.Value;
                packer.AddField(field.Key, value is char ? 'C' : value is double ? 'D' : value is int || value is long ? 'I' : value is byte[] ? 'R' : 'S', 255, 4);
            }
            foreach (var field in rows.SelectMany(r => r))
            {
                switch (field.Value)
                {
                    case char c: packer.AddChar(c); break;
                    case double d: packer.AddDouble(d); break;
                    case int i: packer.AddInt(i); break;
                    case long l: packer.AddInt(l); break;
                    case byte[] raw: packer.AddRaw(raw); break;
                    default: packer.AddStr(field.Value?.ToString()); break;
                }
            }
            packer.EndPack();
            return packer.GetPackBuf();
        }

        private static T2Message Error(T2Message answer, int errorNo, string errorInfo)
        {
            answer.ReturnCode = -1;
            answer.ErrorNo = errorNo;
            answer.ErrorInfo = errorInfo;
            var packer = new T2Packer(2);
            packer.BeginPack();
            packer.AddField("F_RETURN_CODE", 'I', 10, 0);
            packer.AddField("F_RETURN_MSG", 'S', 255, 0);
            packer.AddInt(errorNo);
            packer.AddStr(errorInfo);
            packer.EndPack();
            answer.Body = packer.GetPackBuf();
            return answer;
        }

        /// <summary>Reads "key=value;key=value".</summary>
        public static Dictionary<string, string> ParseFilter(string filter)
        {
            return (filter ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .GroupBy(p => p[0])
                .ToDictionary(g => g.Key, g => g.Last().Length > 1 ? g.Last()[1] : "");
        }

        /// <summary>Pushes a message to every subscription of the topic (or issue type) whose filter the fields match; returns how many got it.</summary>
        public int Publish(string topic, IDictionary<string, string> fields, byte[] body)
        {
            int sent = 0;
            foreach (var pair in subscriptions.ToArray())
            {
                var sub = pair.Value;
                if (sub.Topic != topic || sub.Filter.Any(f => !fields.TryGetValue(f.Key, out var v) || v != f.Value)) continue;
                var push = new T2Message { Kind = T2MessageKind.Push, Body = body };
                // A business subscription's push is a business message of its issue type, which names no topic.
                if (sub.IssueType != 0) push.SetInt(T2Message.TagIssueType, sub.IssueType);
                else
                {
                    push.SetString(T2Message.TagTopic, topic);
                    push.SetString(T2Message.TagFilter, string.Join(";", fields.Select(f => f.Key + "=" + f.Value)));
                    push.SetInt(T2Message.TagSubscribeId, pair.Key);
                }
                try
                {
                    T2Message.WriteFrame(sub.Stream, push);
                    sent++;
                }
                catch (Exception)
                {
                }
            }
            return sent;
        }

        public void Dispose()
        {
            listener.Stop();
            answered.CompleteAdding();
            foreach (var client in clients.Keys) client.Close();
        }
    }
}
