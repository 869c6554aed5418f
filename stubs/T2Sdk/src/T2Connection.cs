// Stand-in for the T2 SDK's connection: length-prefixed messages over TCP to the first server of a list that answers.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace T2Sdk
{
    public sealed class T2Connection : IDisposable
    {
        private const int TagSequence = 13;
        private readonly ConcurrentDictionary<int, Action<T2Message>> pending = new ConcurrentDictionary<int, Action<T2Message>>();
        private TcpClient client;
        private NetworkStream stream;
        private int sequence;

        public T2Connection(string servers)
        {
            Servers = servers ?? "";
        }

        public string Servers { get; private set; }
        public bool Connected => client != null && client.Connected;
        public string PeerAddress { get; private set; } = "";
        public int PeerPort { get; private set; }
        public string LocalAddress { get; private set; } = "";

        /// <summary>Raised on the reader thread for each push of a subscribed topic, and each business message of a business subscription (no topic).</summary>
        public event Action<T2Message> Pushed;
        public event Action Closed;

        /// <summary>Splits "tcp://host:port;host:port" into endpoints.</summary>
        public static (string Host, int Port)[] ParseServers(string servers)
        {
            return (servers ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Trim().Replace("tcp://", ""))
                .Where(s => s.LastIndexOf(':') > 0)
                .Select(s => (s.Substring(0, s.LastIndexOf(':')), int.TryParse(s.Substring(s.LastIndexOf(':') + 1), out var p) ? p : -1))
                .Where(e => e.Item2 > 0 && e.Item2 < 65536)
                .ToArray();
        }

        public void Connect(int timeoutMs)
        {
            var endpoints = ParseServers(Servers);
            if (endpoints.Length == 0) throw new IOException($"No server address in '{Servers}'.");
            Exception last = null;
            foreach (var (host, port) in endpoints)
            {
                var tcp = new TcpClient();
                try
                {
                    var pending = tcp.BeginConnect(host, port, null, null);
                    if (!pending.AsyncWaitHandle.WaitOne(timeoutMs)) throw new TimeoutException($"Connecting to {host}:{port} timed out.");
                    tcp.EndConnect(pending);
                    client = tcp;
                    stream = tcp.GetStream();
                    PeerAddress = host;
                    PeerPort = port;
                    LocalAddress = ((IPEndPoint)tcp.Client.LocalEndPoint).Address.ToString();
                    new Thread(ReadLoop) { IsBackground = true, Name = "T2 reader" }.Start();
                    return;
                }
                catch (Exception ex)
                {
                    tcp.Close();
                    last = ex is AggregateException ae ? ae.InnerException : ex;
                }
            }
            throw new IOException($"No server of '{Servers}' could be reached: {last?.Message}", last);
        }

        /// <summary>Sends a message; its answer goes to onAnswer on the reader thread.</summary>
        public void Send(T2Message message, Action<T2Message> onAnswer)
        {
            if (!Connected) throw new IOException("Not connected.");
            int id = Interlocked.Increment(ref sequence);
            message.SetInt(TagSequence, id);
            if (onAnswer != null) pending[id] = onAnswer;
            try
            {
                T2Message.WriteFrame(stream, message);
            }
            catch (Exception)
            {
                pending.TryRemove(id, out _);
                throw;
            }
        }

        /// <summary>Sends a message and waits for its answer; throws TimeoutException when none comes in time.</summary>
        public T2Message SendReceive(T2Message message, int timeoutMs)
        {
            T2Message answer = null;
            using (var done = new ManualResetEventSlim())
            {
                Send(message, a => { answer = a; done.Set(); });
                int id = message.GetInt(TagSequence, 0);
                if (!done.Wait(timeoutMs <= 0 ? Timeout.Infinite : timeoutMs))
                {
                    pending.TryRemove(id, out _);
                    throw new TimeoutException($"No answer to function {message.FunctionId} within {timeoutMs} ms.");
                }
            }
            if (answer == null) throw new IOException("The connection closed before the answer came.");
            return answer;
        }

        private void ReadLoop()
        {
            try
            {
                T2Message message;
                while ((message = T2Message.ReadFrame(stream)) != null)
                {
                    if (message.Kind == T2MessageKind.Push)
                    {
                        Pushed?.Invoke(message);
                    }
                    else if (pending.TryRemove(message.GetInt(TagSequence, 0), out var handler))
                    {
                        handler(message);
                    }
                }
            }
            catch (Exception)
            {
            }
            Close();
        }

        public void Close()
        {
            var tcp = Interlocked.Exchange(ref client, null);
            if (tcp == null) return;
            tcp.Close();
            foreach (var id in pending.Keys.ToArray())
            {
                if (pending.TryRemove(id, out var handler)) handler(null);
            }
            Closed?.Invoke();
        }

        public void Dispose() => Close();
    }
}
