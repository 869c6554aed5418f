namespace Alnonex.H5.SDK
{
    public delegate void OnStartEventHandler(ISession sender);

    public delegate void OnReceivedEventHandler(ISession sender, IHsCommMessage message);

    public delegate void OnCloseEventHandler(ISession sender, H5SDK.ErrorCode error);

    public delegate void OnErrorEventHandler(ISession sender, H5SDK.ErrorCode error);

    public delegate void OnCoreEventHandler(ISession sender);

    /// <summary>
    /// 行情服务器会话
    /// </summary>
    public interface ISession
    {
        event OnStartEventHandler OnStartEvent;

        event OnReceivedEventHandler OnReceivedEvent;

        event OnCloseEventHandler OnCloseEvent;

        event OnErrorEventHandler OnErrorEvent;

        event OnCoreEventHandler OnCoreEvent;

        bool Connected { get; }

        string PeerIP { get; }

        ushort PeerPort { get; }

        ISessionOptions Options { get; }

        void AsyncConnect();

        IHsCommMessage CreateMessage(int bizId, int functionId, int packetType);

        IHsCommMessage SyncCall(IHsCommMessage request, int timeout = 10000);

        ILoginAnsInfo LoginByUser(string userName, string password, string imei = null);
    }

    /// <summary>
    /// 会话配置
    /// </summary>
    public interface ISessionOptions
    {
        int HeartbeatTimeout { get; set; }

        int ReconnInterval { get; }

        string UserName { get; set; }

        string Password { get; set; }

        string Imei { get; }

        string UserToken { get; set; }

        string AuthId { get; set; }

        void SetServerIp(string ip, int index = 0);

        void SetServerPort(ushort port, int index = 0);
    }
}
