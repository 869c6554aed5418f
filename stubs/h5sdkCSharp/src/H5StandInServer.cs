// Stands in for the H5 quote server: listens on this machine and answers each request from the request itself (the
// fields asked come back with their values, the header marked as an answer) and from the quotes published to it
// (H5QuoteBook), or with an error number and its text for a bad request; a published quote is pushed to the sessions
// subscribed to its code, each under the market as it subscribed the code. Also the frame that the stand-in session
// and server exchange.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace h5sdkCSharp
{
    internal enum H5FrameKind : byte { Message = 0, SdkLogin = 1, LoginByUser = 2, LoginByToken = 3, Register = 4, Logout = 5 }

    /// <summary>A length, the kind, a sequence number (0 for a push) and a message.</summary>
    internal sealed class H5Frame
    {
        // Fields of the session's own requests and their answers.
        internal const int TagAppKey = 1, TagAppSecret = 2, TagUser = 3, TagPassword = 4, TagConfirm = 5, TagBranch = 6,
            TagImei = 7, TagToken = 8, TagAuthId = 9, TagAuthString = 10;
        private const int MaxLength = 64 << 20;

        public H5FrameKind Kind;
        public int Sequence;
        /// <summary>Null when the bytes hold no message.</summary>
        public CH5IHsCommMessage Message;

        public static void Write(Stream stream, H5FrameKind kind, int sequence, CH5IHsCommMessage message)
        {
            var body = message.GetBuffer();
            var frame = new MemoryStream();
            var writer = new BinaryWriter(frame);
            writer.Write(body.Length + 5);
            writer.Write((byte)kind);
            writer.Write(sequence);
            writer.Write(body);
            stream.Write(frame.ToArray(), 0, (int)frame.Length);
        }

        /// <summary>The next frame, or null at the end of the stream.</summary>
        public static H5Frame Read(Stream stream)
        {
            var size = ReadExactly(stream, 4);
            if (size == null) return null;
            int length = BitConverter.ToInt32(size, 0);
            if (length < 5 || length > MaxLength) throw new InvalidDataException("A frame of " + length + " bytes.");
            var bytes = ReadExactly(stream, length);
            if (bytes == null) return null;
            var message = new CH5IHsCommMessage();
            return new H5Frame
            {
                Kind = (H5FrameKind)bytes[0],
                Sequence = BitConverter.ToInt32(bytes, 1),
                Message = message.SetBuffer(bytes.Skip(5).ToArray(), length - 5) == 0 ? message : null,
            };
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n <= 0) return null;
            }
            return buffer;
        }
    }

    public sealed class H5StandInServer : IDisposable
    {
        private sealed class Client
        {
            public TcpClient Tcp;
            public NetworkStream Stream;
            public bool SdkLoggedIn;
            public string Token;
            public readonly object WriteLock = new object();
            /// <summary>The codes subscribed, by key, each with the market (167) as the session asked it.</summary>
            public readonly Dictionary<string, string> Subscriptions = new Dictionary<string, string>();
        }

        private readonly TcpListener listener;
        private readonly ConcurrentDictionary<Client, bool> clients = new ConcurrentDictionary<Client, bool>();
        private readonly ConcurrentDictionary<string, string[]> tokens = new ConcurrentDictionary<string, string[]>();
        private readonly H5QuoteBook quotes = new H5QuoteBook();
        private int lastAuthId;

        /// <summary>Listens on the loopback address; port 0 takes a free port.</summary>
        public H5StandInServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public string Ip => IPAddress.Loopback.ToString();

        public ushort Port => (ushort)((IPEndPoint)listener.LocalEndpoint).Port;

        public H5StandInServer Start()
        {
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "H5 stand-in server" }.Start();
            return this;
        }

        /// <summary>Pushes a message to every session logged in to the SDK; returns how many got it.</summary>
        public int Push(CH5IHsCommMessage message)
        {
            return Push(message, c => true);
        }

        /// <summary>
        /// Keeps a quote, a record naming its code (48) and market (167) with any other fields (its price is 31), and
        /// pushes what is now held for the code (function 4001, group 20030) to the sessions subscribed to it, each with
        /// the market (167) as that session subscribed the code; returns how many got it.
        /// </summary>
        public int Publish(CH5IRecord quote)
        {
            var held = quotes.Keep(quote);
            var key = H5QuoteBook.Key(held);
            int sent = 0;
            foreach (var client in clients.Keys)
            {
                string market;
                lock (client.Subscriptions)
                {
                    if (!client.Subscriptions.TryGetValue(key, out market)) continue;
                }
                var record = CH5IRecord.Copy(held);
                record.GetItem(H5QuoteBook.TagMarket).SetString(market, 0);
                var push = new CH5IHsCommMessage();
                push.SetFunction(H5QuoteBook.FunctionSubscribe);
                push.SetPacketType(CH5IHsCommMessage.PacketPush);
                push.SetGroup(H5QuoteBook.TagCodes).Add(record);
                sent += Push(push, c => c == client);
            }
            return sent;
        }

        private int Push(CH5IHsCommMessage message, Func<Client, bool> wanted)
        {
            int sent = 0;
            foreach (var client in clients.Keys.Where(c => c.SdkLoggedIn && wanted(c)))
            {
                try
                {
                    lock (client.WriteLock) H5Frame.Write(client.Stream, H5FrameKind.Message, 0, message);
                    sent++;
                }
                catch (IOException)
                {
                }
            }
            return sent;
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var tcp = listener.AcceptTcpClient();
                    var client = new Client { Tcp = tcp, Stream = tcp.GetStream() };
                    clients[client] = true;
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        private void Serve(Client client)
        {
            try
            {
                H5Frame frame;
                while ((frame = H5Frame.Read(client.Stream)) != null)
                {
                    var answer = Answer(client, frame);
                    lock (client.WriteLock) H5Frame.Write(client.Stream, frame.Kind, frame.Sequence, answer);
                }
            }
            catch (Exception)
            {
            }
            if (client.Token != null) tokens.TryRemove(client.Token, out _);
            clients.TryRemove(client, out _);
            client.Tcp.Close();
        }

        private CH5IHsCommMessage Answer(Client client, H5Frame frame)
        {
            var request = frame.Message;
            if (request == null) return Error(new CH5IHsCommMessage(), CPH5Interface.ErrBadData, "The frame holds no message.");
            if (frame.Kind == H5FrameKind.SdkLogin)
            {
                if (Field(request, H5Frame.TagAppKey).Length == 0) return Error(request, CPH5Interface.ErrUnauthorized, "The session names no app key.");
                client.SdkLoggedIn = true;
                return Ok(request, new CH5IHsCommMessage());
            }
            if (!client.SdkLoggedIn) return Error(request, CPH5Interface.ErrUnauthorized, "The session has not logged in to the SDK.");
            switch (frame.Kind)
            {
                case H5FrameKind.LoginByUser:
                    string token = Guid.NewGuid().ToString("N"), authId = Interlocked.Increment(ref lastAuthId).ToString();
                    tokens[token] = new[] { Field(request, H5Frame.TagUser), authId };
                    return LoggedIn(client, request, token);
                case H5FrameKind.LoginByToken:
                    token = Field(request, H5Frame.TagToken);
                    if (!tokens.TryGetValue(token, out var entry) || entry[1] != Field(request, H5Frame.TagAuthId))
                    {
                        return Error(request, CPH5Interface.ErrUnauthorized, "The token was not given by this server.");
                    }
                    return LoggedIn(client, request, token);
                case H5FrameKind.Register:
                    if (Field(request, H5Frame.TagUser).Length == 0) return Error(request, CPH5Interface.ErrArgument, "The registration names no user.");
                    if (Field(request, H5Frame.TagPassword) != Field(request, H5Frame.TagConfirm)) return Error(request, CPH5Interface.ErrArgument, "The password and its confirmation differ.");
                    return Ok(request, Copy(request, new CH5IHsCommMessage(), H5Frame.TagUser, H5Frame.TagPassword));
                case H5FrameKind.Logout:
                    if (client.Token != null) tokens.TryRemove(client.Token, out _);
                    client.Token = null;
                    return Ok(request, new CH5IHsCommMessage());
                default:
                    return AnswerRequest(client, request);
            }
        }

        private CH5IHsCommMessage LoggedIn(Client client, CH5IHsCommMessage request, string token)
        {
            client.Token = token;
            var answer = new CH5IHsCommMessage();
            answer.GetItem(H5Frame.TagUser).SetString(tokens[token][0], 0);
            answer.GetItem(H5Frame.TagToken).SetString(token, 0);
            answer.GetItem(H5Frame.TagAuthId).SetString(tokens[token][1], 0);
            return Ok(request, answer);
        }

        /// <summary>
        /// A request comes back as its answer with the same fields and groups, filled from the quotes held; a batch,
        /// request by request.
        /// </summary>
        private CH5IHsCommMessage AnswerRequest(Client client, CH5IHsCommMessage request)
        {
            if (request.GetPacketType() != CH5IHsCommMessage.PacketRequest) return Error(request, CPH5Interface.ErrNotRequest, $"Packet type {request.GetPacketType()} is not a request.");
            if (request.Batch != null)
            {
                var batch = Ok(request, new CH5IHsCommMessage());
                batch.Batch = request.Batch.Select(m => AnswerRequest(client, m)).ToList();
                return batch;
            }
            if (request.GetFunction() == 0) return Error(request, CPH5Interface.ErrNoFunction, "The request names no function.");
            var answer = Ok(request, request.Clone());
            quotes.Answer(answer, client.Subscriptions);
            return answer;
        }

        private static CH5IHsCommMessage Ok(CH5IHsCommMessage request, CH5IHsCommMessage answer)
        {
            answer.SetFunction((uint)request.GetFunction());
            answer.SetBizID((uint)request.GetBizID());
            answer.SetPacketType(CH5IHsCommMessage.PacketAnswer);
            answer.SetError(0, "");
            return answer;
        }

        private static CH5IHsCommMessage Error(CH5IHsCommMessage request, int errorNo, string errorInfo)
        {
            var answer = Ok(request, new CH5IHsCommMessage());
            answer.SetError(errorNo, errorInfo);
            return answer;
        }

        private static string Field(CH5IHsCommMessage message, int tag) => message.GetItem(tag).GetString(0);

        private static CH5IHsCommMessage Copy(CH5IHsCommMessage from, CH5IHsCommMessage to, params int[] tags)
        {
            foreach (var tag in tags) to.GetItem(tag).SetString(Field(from, tag), 0);
            return to;
        }

        public void Dispose()
        {
            listener.Stop();
            foreach (var client in clients.Keys) client.Tcp.Close();
        }
    }
}
