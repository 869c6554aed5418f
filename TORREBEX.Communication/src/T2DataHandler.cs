using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

namespace TORREBEX.Communication
{
    public delegate void OnReceivedEventHandler(object sender, IT2ESBMessage esbmsg);

    public interface IT2DataHandler
    {
        T2Configuration Configuration { get; }
        bool Connected { get; }
        string ServerAddress { get; }
        string SelfAddress { get; }
        string SelfMac { get; }
        event EventHandler OnRegister;
        event EventHandler OnClose;
        event OnReceivedEventHandler OnReceived;
        void Init(string configFile, bool loadFile);
        void SetConfigItem(string section, string key, string value);
        void SaveConfiguration(bool toFile, string configFile);
        void Connect(uint timeout);
        IT2Packer GetT2Packer(int version = 2);
        void ReleaseT2Packer(IT2Packer packer);
        IT2UnPacker GetT2UnPacker(byte[] buffer);
        void ReleaseT2UnPacker(IT2UnPacker unpacker);
        IT2ESBMessage GetT2Esbmsg(int functionNo);
        void ReleaseT2Esbmsg(IT2ESBMessage esbmsg);
        void SyncSend(ref IT2ESBMessage esbmsg, uint timeout);
        void AsyncSend(IT2ESBMessage esbmsg, OnReceivedEventHandler callback, int timeout);
        MC2Subscriber GetSubscriber(string name, int timeout, int maxTopics = 256, int queueSize = 512);
        void ReleaseT2DataHandler(IT2DataHandler handler);
    }

    /// <summary>Round-trip time of one request to a server, in milliseconds.</summary>
    public class T2SpeedInfo
    {
        public double NetDelay { get; set; }
    }

    /// <summary>
    /// A T2 connection: settings from an ini file and Configuration, then Connect to the first
    /// server of Configuration.Servers that answers, then requests sent and answered by function number.
    /// </summary>
    public class T2DataHandler : IT2DataHandler
    {
        public const uint DefaultTimeout = 30000;
        private readonly T2Sdk.T2Config config = new T2Sdk.T2Config();
        private T2Sdk.T2Connection connection;
        private string configFile;

        public T2DataHandler()
        {
            Configuration = new T2Configuration(config);
        }

        public T2Configuration Configuration { get; private set; }
        public bool Connected => connection != null && connection.Connected;
        public string ServerAddress => connection == null ? "" : $"{connection.PeerAddress}:{connection.PeerPort}";
        public string SelfAddress => connection?.LocalAddress ?? "";

        public string SelfMac
        {
            get
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return nic == null ? "" : string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2")));
            }
        }

        /// <summary>Raised when the connection is made.</summary>
        public event EventHandler OnRegister;

        /// <summary>Raised with the new connection when the handler connects again; its subscribers move to it.</summary>
        internal event Action<T2Sdk.T2Connection> Reconnected;

        /// <summary>Raised when the connection is lost or closed.</summary>
        public event EventHandler OnClose;

        /// <summary>Raised for every answer that comes, before its own callback, and for each pushed business message.</summary>
        public event OnReceivedEventHandler OnReceived;

        /// <summary>Remembers the settings file; with loadFile its settings are read now.</summary>
        public void Init(string configFile, bool loadFile)
        {
            this.configFile = configFile;
            if (loadFile) config.Load(configFile);
        }

        public void SetConfigItem(string section, string key, string value) => config.SetString(section, key, value);

        /// <summary>Settings always apply to the next Connect; with toFile they are also written to configFile, or the Init file.</summary>
        public void SaveConfiguration(bool toFile, string configFile)
        {
            if (toFile) config.Save(configFile ?? this.configFile);
        }

        public void Connect(uint timeout)
        {
            connection?.Close();
            var next = new T2Sdk.T2Connection(Configuration.Servers);
            try
            {
                next.Connect((int)Math.Min(timeout, int.MaxValue));
            }
            catch (Exception ex)
            {
                throw new T2CommunicationException(0, -1, -1, ex.Message);
            }
            next.Closed += () => OnClose?.Invoke(this, EventArgs.Empty);
            // A pushed business message (a business subscription's, which names no topic) goes to OnReceived, as a T2
            // connection hands on a subscribed push; a topic's pushes go to its subscribers.
            next.Pushed += push => { if (push.GetCount(T2Sdk.T2Message.TagTopic) == 0) OnReceived?.Invoke(this, new T2ESBMessage(push)); };
            var before = connection;
            connection = next;
            if (before != null) Reconnected?.Invoke(next);
            OnRegister?.Invoke(this, EventArgs.Empty);
        }

        public IT2Packer GetT2Packer(int version = 2) => new T2Packer(version);
        public void ReleaseT2Packer(IT2Packer packer) { }
        public IT2UnPacker GetT2UnPacker(byte[] buffer) => new T2UnPacker(buffer);
        public void ReleaseT2UnPacker(IT2UnPacker unpacker) { }
        public IT2ESBMessage GetT2Esbmsg(int functionNo) => new T2ESBMessage(functionNo);
        public void ReleaseT2Esbmsg(IT2ESBMessage esbmsg) { }
        public void ReleaseT2DataHandler(IT2DataHandler handler) => (handler as T2DataHandler)?.connection?.Close();

        /// <summary>Sends the message and puts its answer in its place; a timeout of 0 waits DefaultTimeout.</summary>
        public void SyncSend(ref IT2ESBMessage esbmsg, uint timeout)
        {
            var request = ((T2ESBMessage)esbmsg).Message;
            try
            {
                esbmsg = new T2ESBMessage(Link(esbmsg).SendReceive(request, (int)Math.Min(timeout == 0 ? DefaultTimeout : timeout, int.MaxValue)));
                OnReceived?.Invoke(this, esbmsg);
            }
            catch (Exception ex) when (!(ex is T2CommunicationException))
            {
                throw new T2CommunicationException(esbmsg.FunctionID, -1, -1, ex.Message);
            }
        }

        /// <summary>Sends the message; callback gets the answer, or an answer carrying the error when none comes in time.</summary>
        public void AsyncSend(IT2ESBMessage esbmsg, OnReceivedEventHandler callback, int timeout)
        {
            var request = ((T2ESBMessage)esbmsg).Message;
            int done = 0;
            void Deliver(T2Sdk.T2Message answer)
            {
                if (Interlocked.Exchange(ref done, 1) != 0) return;
                var message = new T2ESBMessage(answer);
                OnReceived?.Invoke(this, message);
                callback?.Invoke(this, message);
            }
            T2Sdk.T2Message Failure(string info)
            {
                var answer = request.CreateAnswer();
                answer.ReturnCode = -1;
                answer.ErrorNo = -1;
                answer.ErrorInfo = info;
                return answer;
            }
            try
            {
                Link(esbmsg).Send(request, answer => Deliver(answer ?? Failure("The connection closed before the answer came.")));
            }
            catch (Exception ex) when (!(ex is T2CommunicationException))
            {
                throw new T2CommunicationException(esbmsg.FunctionID, -1, -1, ex.Message);
            }
            if (timeout > 0) Task.Delay(timeout).ContinueWith(_ => Deliver(Failure($"No answer within {timeout} ms.")));
        }

        public MC2Subscriber GetSubscriber(string name, int timeout, int maxTopics = 256, int queueSize = 512)
        {
            return new MC2Subscriber(name, this, Link(null), timeout);
        }

        private T2Sdk.T2Connection Link(IT2ESBMessage esbmsg)
        {
            if (!Connected) throw new T2CommunicationException(esbmsg?.FunctionID ?? 0, -1, -1, "The T2 connection is not open.");
            return connection;
        }

        /// <summary>Times one request to host:port; null when no answer comes.</summary>
        public static T2SpeedInfo GetNetWorkSpeed(string host, int port, T2Packer packer)
        {
            try
            {
                using (var probe = new T2Sdk.T2Connection($"{host}:{port}"))
                {
                    probe.Connect(5000);
                    var request = new T2Sdk.T2Message { Body = packer?.PackerBuffer };
                    var watch = Stopwatch.StartNew();
                    probe.SendReceive(request, 5000);
                    return new T2SpeedInfo { NetDelay = watch.Elapsed.TotalMilliseconds };
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
