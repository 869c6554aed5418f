// Stands in for the H5 SDK's session, its options, its callback interface and its login and register answers.
// A session connects over TCP to the addresses that its options name (a setting points them at the stand-in
// server on this machine), sends requests there and calls back on its own thread as the SDK does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace h5sdkCSharp
{
    public abstract class CH5ISdkCallbackInterface
    {
        public abstract void OnConnect(CH5Session session, string peerAddress, int peerPort, string localAddress, int localPort);
        public abstract void OnSdkLogin(CH5Session session);
        public abstract void OnReceived(CH5Session session, CH5IHsCommMessage message);
        public abstract void OnClose(CH5Session session, int reason);
        public abstract void OnError(CH5Session session, int errorNo);
        public abstract void OnCore(CH5Session session);
    }

    public class CH5SessionOptions : IDisposable
    {
        private int heartbeatTimeout = 30, reconnectInterval = 3, reconnectRetries = 3;
        internal readonly List<KeyValuePair<string, ushort>> Servers = new List<KeyValuePair<string, ushort>>();

        public void Dispose()
        {
        }

        public void SetHeartbeatTimeout(int seconds) => heartbeatTimeout = seconds;
        public int GetHeartbeatTimeout() => heartbeatTimeout;
        public void SetReconnintvl(int seconds) => reconnectInterval = seconds;
        public int GetReconnintvl() => reconnectInterval;
        public void SetReconnretries(int retries) => reconnectRetries = retries;
        public int GetReconnretries() => reconnectRetries;
        public int GetServerCount() => Servers.Count;

        /// <summary>Sets the address of a server slot; the index one past the last adds a slot.</summary>
        public int SetServerIp(string ip, int index)
        {
            if (string.IsNullOrEmpty(ip) || index < 0 || index > Servers.Count) return CPH5Interface.ErrArgument;
            if (index == Servers.Count) Servers.Add(new KeyValuePair<string, ushort>(ip, 0));
            else Servers[index] = new KeyValuePair<string, ushort>(ip, Servers[index].Value);
            return 0;
        }

        public int SetServerPort(ushort port, int index)
        {
            if (port == 0 || index < 0 || index > Servers.Count) return CPH5Interface.ErrArgument;
            if (index == Servers.Count) Servers.Add(new KeyValuePair<string, ushort>("", port));
            else Servers[index] = new KeyValuePair<string, ushort>(Servers[index].Key, port);
            return 0;
        }

        public string GetServerIp(int index) => index >= 0 && index < Servers.Count ? Servers[index].Key : "";
        public ushort GetServerPort(int index) => index >= 0 && index < Servers.Count ? Servers[index].Value : (ushort)0;
    }

    public class CH5LoginAnsInfo
    {
        private readonly string userName, token, authId, authString, result, error;

        internal CH5LoginAnsInfo(string userName, string token, string authId, string authString, string result, string error)
        {
            this.userName = userName;
            this.token = token;
            this.authId = authId;
            this.authString = authString;
            this.result = result;
            this.error = error;
        }

        public string GetUserName() => userName;
        public string GetToken() => token;
        public string GetAuthId() => authId;
        public string GetAuthString() => authString;
        /// <summary>"0" on success, else the error number.</summary>
        public string GetResult() => result;
        public string GetError() => error;
    }

    public class CH5RegisterAnsInfo
    {
        private readonly string userName, password, result, error;

        internal CH5RegisterAnsInfo(string userName, string password, string result, string error)
        {
            this.userName = userName;
            this.password = password;
            this.result = result;
            this.error = error;
        }

        public string GetUserName() => userName;
        public string GetPassword() => password;
        public string GetResult() => result;
        public string GetError() => error;
    }

    public class CH5Session : IDisposable
    {
        private const int ConnectTimeout = 5000, DefaultTimeout = 10000;

        private sealed class Link
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public bool Quiet;
            public readonly object WriteLock = new object();
            public readonly ConcurrentDictionary<int, Action<CH5IHsCommMessage>> Pending = new ConcurrentDictionary<int, Action<CH5IHsCommMessage>>();
        }

        private readonly CH5SessionOptions options;
        private readonly List<KeyValuePair<string, ushort>> addresses;
        private readonly object sync = new object();
        private readonly BlockingCollection<Action> events = new BlockingCollection<Action>();
        private readonly CH5IHsComMessageFactory factory = new CH5IHsComMessageFactory();
        private int addressIndex, failures, sequence;
        private string appKey = "", appSecret = "";
        private CH5ISdkCallbackInterface callback;
        private Link link;
        private bool connecting, disposed;
        private Thread dispatcher;

        internal CH5Session(CH5SessionOptions options)
        {
            this.options = options;
            addresses = new List<KeyValuePair<string, ushort>>(options.Servers);
        }

        public int SetAppInfo(string key, string secret)
        {
            appKey = key ?? "";
            appSecret = secret ?? "";
            return 0;
        }

        public int SetCallback(CH5ISdkCallbackInterface handler)
        {
            if (handler == null) return CPH5Interface.ErrArgument;
            callback = handler;
            return 0;
        }

        public CH5IHsComMessageFactory GetMessageFactory() => factory;

        /// <summary>The stand-in has no message templates, so no template has a feature code.</summary>
        public long GetTemplateFeature(int functionId, int version, int bizId) => 0;

        public CH5IHsCommMessage CreateMessage(int bizId, int functionId, int packetType)
        {
            if (bizId < 0 || functionId < 0 || packetType < 0) return null;
            var message = new CH5IHsCommMessage();
            message.SetBizID((uint)bizId);
            message.SetFunction((uint)functionId);
            message.SetPacketType((uint)packetType);
            return message;
        }

        public CH5IHsCommMessage CreateBatchMessage() => new CH5IHsCommMessage { Batch = new List<CH5IHsCommMessage>() };

        public int AddMessagetoBatch(CH5IHsCommMessage batch, CH5IHsCommMessage message)
        {
            if (batch?.Batch == null || message == null) return CPH5Interface.ErrArgument;
            batch.Batch.Add(message.Clone());
            return 0;
        }

        public CH5AnsBatch GetBatchInfo(CH5IHsCommMessage message) => message?.Batch == null ? null : new CH5AnsBatch(message.Batch);

        #region Addresses

        public int AddIpAndPort(string ip, ushort port)
        {
            if (string.IsNullOrEmpty(ip) || port == 0) return CPH5Interface.ErrArgument;
            lock (sync) addresses.Add(new KeyValuePair<string, ushort>(ip, port));
            return 0;
        }

        public int ChangeIpAndPort(int index, string ip, ushort port)
        {
            lock (sync)
            {
                if (string.IsNullOrEmpty(ip) || port == 0 || index < 0 || index >= addresses.Count) return CPH5Interface.ErrArgument;
                addresses[index] = new KeyValuePair<string, ushort>(ip, port);
            }
            return 0;
        }

        public int GetIpAndPort(int index, ref string ip, ref ushort port)
        {
            lock (sync)
            {
                if (index < 0 || index >= addresses.Count) return CPH5Interface.ErrArgument;
                ip = addresses[index].Key;
                port = addresses[index].Value;
            }
            return 0;
        }

        public int GetAddressCount()
        {
            lock (sync) return addresses.Count;
        }

        /// <summary>Makes the address of the index the one to connect to, and moves an open connection there.</summary>
        public int SwitchConnectIndex(int index)
        {
            Link old;
            lock (sync)
            {
                if (index < 0 || index >= addresses.Count) return CPH5Interface.ErrArgument;
                addressIndex = index;
                old = link;
                link = null;
            }
            if (old == null) return 0;
            Close(old);
            return AsyncConnect();
        }

        #endregion

        #region Connection

        /// <summary>Starts connecting to the current address; after a failure it waits the reconnect interval first.</summary>
        public int AsyncConnect()
        {
            lock (sync)
            {
                if (disposed || addresses.Count == 0) return CPH5Interface.ErrArgument;
                if (connecting || link != null) return 0;
                if (failures > options.GetReconnretries())
                {
                    failures = 0;
                    return CPH5Interface.ErrRetries;
                }
                connecting = true;
                var address = addresses[addressIndex];
                int delay = failures == 0 ? 0 : options.GetReconnintvl() * 1000;
                new Thread(() => Connect(address.Key, address.Value, delay)) { IsBackground = true, Name = "H5 connect" }.Start();
                return 0;
            }
        }

        public int AsyncConnectEx(string ip, ushort port)
        {
            if (string.IsNullOrEmpty(ip) || port == 0) return CPH5Interface.ErrArgument;
            lock (sync)
            {
                int index = addresses.FindIndex(a => a.Key == ip && a.Value == port);
                if (index < 0)
                {
                    addresses.Add(new KeyValuePair<string, ushort>(ip, port));
                    index = addresses.Count - 1;
                }
                addressIndex = index;
            }
            return AsyncConnect();
        }

        private void Connect(string host, ushort port, int delay)
        {
            if (delay > 0) Thread.Sleep(delay);
            var client = new TcpClient();
            try
            {
                var pending = disposed ? null : client.BeginConnect(host, port, null, null);
                if (pending == null || !pending.AsyncWaitHandle.WaitOne(ConnectTimeout)) throw new TimeoutException();
                client.EndConnect(pending);
            }
            catch (Exception)
            {
                client.Close();
                lock (sync)
                {
                    connecting = false;
                    failures++;
                }
                Post(c => c.OnClose(this, CPH5Interface.ErrDisconnected));
                return;
            }
            var opened = new Link { Client = client, Stream = client.GetStream() };
            lock (sync)
            {
                connecting = false;
                if (disposed)
                {
                    client.Close();
                    return;
                }
                link = opened;
            }
            new Thread(() => ReadLoop(opened)) { IsBackground = true, Name = "H5 reader" }.Start();
            var peer = (IPEndPoint)client.Client.RemoteEndPoint;
            var local = (IPEndPoint)client.Client.LocalEndPoint;
            Post(c => c.OnConnect(this, peer.Address.ToString(), peer.Port, local.Address.ToString(), local.Port));
        }

        private void ReadLoop(Link opened)
        {
            try
            {
                H5Frame frame;
                while ((frame = H5Frame.Read(opened.Stream)) != null)
                {
                    var message = frame.Message;
                    if (frame.Sequence == 0)
                    {
                        if (message != null) Post(c => c.OnReceived(this, message));
                    }
                    else if (opened.Pending.TryRemove(frame.Sequence, out var answer))
                    {
                        answer(message);
                    }
                }
            }
            catch (Exception)
            {
            }
            bool lost;
            lock (sync)
            {
                lost = !opened.Quiet;
                if (link == opened) link = null;
            }
            opened.Client.Close();
            foreach (var key in opened.Pending.Keys)
            {
                if (opened.Pending.TryRemove(key, out var answer)) answer(null);
            }
            if (lost) Post(c => c.OnClose(this, CPH5Interface.ErrDisconnected));
        }

        private static void Close(Link opened)
        {
            opened.Quiet = true;
            opened.Client.Close();
        }

        /// <summary>Closes the connection on purpose; the close callback gets 0.</summary>
        public int Disconnect()
        {
            Link old;
            lock (sync)
            {
                old = link;
                link = null;
            }
            if (old == null) return CPH5Interface.ErrDisconnected;
            Close(old);
            Post(c => c.OnClose(this, 0));
            return 0;
        }

        public void Dispose()
        {
            Link old;
            lock (sync)
            {
                if (disposed) return;
                disposed = true;
                old = link;
                link = null;
                events.CompleteAdding();
            }
            if (old != null) Close(old);
            CPH5Interface.Forget(this);
        }

        #endregion

        #region Requests

        private int Send(H5FrameKind kind, CH5IHsCommMessage message, Action<CH5IHsCommMessage> onAnswer, out Link used, out int id)
        {
            lock (sync) used = link;
            id = Interlocked.Increment(ref sequence);
            if (used == null) return CPH5Interface.ErrDisconnected;
            used.Pending[id] = onAnswer;
            try
            {
                lock (used.WriteLock) H5Frame.Write(used.Stream, kind, id, message);
                return 0;
            }
            catch (Exception)
            {
                used.Pending.TryRemove(id, out _);
                return CPH5Interface.ErrDisconnected;
            }
        }

        private int Call(H5FrameKind kind, CH5IHsCommMessage request, int timeout, out CH5IHsCommMessage answer)
        {
            CH5IHsCommMessage received = null;
            answer = null;
            var done = new ManualResetEventSlim();
            int rc = Send(kind, request, m =>
            {
                received = m;
                done.Set();
            }, out var used, out var id);
            if (rc != 0) return rc;
            if (!done.Wait(timeout > 0 ? timeout : DefaultTimeout))
            {
                used.Pending.TryRemove(id, out _);
                return CPH5Interface.ErrTimeout;
            }
            if (received == null) return CPH5Interface.ErrDisconnected;
            answer = received;
            return 0;
        }

        private static int ErrorNo(CH5IHsCommMessage answer) => unchecked((int)answer.GetItem(CH5IHsCommMessage.TagErrorNo).GetInt32(0));

        private static string Field(CH5IHsCommMessage message, int tag) => message.GetItem(tag).GetString(0);

        private static CH5IHsCommMessage Fields(params object[] tagsAndValues)
        {
            var message = new CH5IHsCommMessage();
            for (int i = 0; i < tagsAndValues.Length; i += 2) message.GetItem((int)tagsAndValues[i]).SetString((string)tagsAndValues[i + 1] ?? "", 0);
            return message;
        }

        /// <summary>Sends a request and copies its answer into answer; 0 when an answer came, whatever its error number.</summary>
        public int SyncCall(CH5IHsCommMessage request, CH5IHsCommMessage answer, int timeout)
        {
            if (request == null || answer == null) return CPH5Interface.ErrArgument;
            int rc = Call(H5FrameKind.Message, request, timeout, out var received);
            return rc != 0 ? rc : answer.CopyFrom(received);
        }

        /// <summary>Sends a request; its answer comes through the callback's OnReceived.</summary>
        public int AsyncSend(CH5IHsCommMessage request)
        {
            if (request == null) return CPH5Interface.ErrArgument;
            return Send(H5FrameKind.Message, request, m =>
            {
                if (m != null) Post(c => c.OnReceived(this, m));
            }, out _, out _);
        }

        /// <summary>Logs the application in on the open connection; OnSdkLogin follows, or OnError and a close.</summary>
        public int AsyncSdkLogin(int timeout)
        {
            Link opened;
            lock (sync) opened = link;
            if (opened == null) return CPH5Interface.ErrDisconnected;
            var request = Fields(H5Frame.TagAppKey, appKey, H5Frame.TagAppSecret, appSecret);
            Task.Run(() =>
            {
                int rc = Call(H5FrameKind.SdkLogin, request, timeout, out var answer);
                if (rc == 0) rc = ErrorNo(answer);
                if (rc == 0)
                {
                    lock (sync) failures = 0;
                    Post(c => c.OnSdkLogin(this));
                    return;
                }
                lock (sync)
                {
                    failures++;
                    if (link == opened) link = null;
                }
                Post(c => c.OnError(this, rc));
                Close(opened);
                Post(c => c.OnClose(this, rc));
            });
            return 0;
        }

        public CH5LoginAnsInfo LoginByUser(string userName, string password, string imei)
        {
            return Login(H5FrameKind.LoginByUser, Fields(H5Frame.TagUser, userName, H5Frame.TagPassword, password, H5Frame.TagImei, imei));
        }

        public CH5LoginAnsInfo LoginByToken(string token, string authId, string imei)
        {
            return Login(H5FrameKind.LoginByToken, Fields(H5Frame.TagToken, token, H5Frame.TagAuthId, authId, H5Frame.TagImei, imei));
        }

        private CH5LoginAnsInfo Login(H5FrameKind kind, CH5IHsCommMessage request)
        {
            int rc = Call(kind, request, DefaultTimeout, out var answer);
            if (rc == 0) rc = ErrorNo(answer);
            var from = rc == 0 ? answer : request;
            return new CH5LoginAnsInfo(Field(from, H5Frame.TagUser), Field(from, H5Frame.TagToken), Field(from, H5Frame.TagAuthId),
                Field(from, H5Frame.TagAuthString), rc.ToString(), ErrorText(rc, answer));
        }

        public CH5RegisterAnsInfo RegisterUser(string userName, string password, string confirmPassword, string branch)
        {
            var request = Fields(H5Frame.TagUser, userName, H5Frame.TagPassword, password, H5Frame.TagConfirm, confirmPassword, H5Frame.TagBranch, branch);
            int rc = Call(H5FrameKind.Register, request, DefaultTimeout, out var answer);
            if (rc == 0) rc = ErrorNo(answer);
            var from = rc == 0 ? answer : request;
            return new CH5RegisterAnsInfo(Field(from, H5Frame.TagUser), Field(from, H5Frame.TagPassword), rc.ToString(), ErrorText(rc, answer));
        }

        public int Logout()
        {
            int rc = Call(H5FrameKind.Logout, new CH5IHsCommMessage(), DefaultTimeout, out var answer);
            return rc != 0 ? rc : ErrorNo(answer);
        }

        private static string ErrorText(int errorNo, CH5IHsCommMessage answer)
        {
            if (errorNo == 0) return "";
            return answer != null ? Field(answer, CH5IHsCommMessage.TagErrorInfo) : CPH5Interface.H5GetErrorStringByErrorNo(errorNo);
        }

        #endregion

        /// <summary>Queues a callback for the session's callback thread.</summary>
        private void Post(Action<CH5ISdkCallbackInterface> call)
        {
            lock (sync)
            {
                var handler = callback;
                if (disposed || handler == null) return;
                if (dispatcher == null)
                {
                    dispatcher = new Thread(Dispatch) { IsBackground = true, Name = "H5 callbacks" };
                    dispatcher.Start();
                }
                events.Add(() => call(handler));
            }
        }

        private void Dispatch()
        {
            foreach (var call in events.GetConsumingEnumerable())
            {
                try
                {
                    call();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
