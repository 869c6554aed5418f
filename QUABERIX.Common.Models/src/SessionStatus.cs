namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 行情服务器会话状态。同义的名字取相同的值。
    /// </summary>
    public enum SessionStatus
    {
        Disconnected = 0,
        SESSION_UNAVAILABLE = Disconnected,
        Connecting = 1,
        SESSION_LOGIN = Connecting,
        Connected = 2,
        Normal = Connected,
        ConnectOK = Connected,
        SUCCESS = Connected,
        SESSION_READY = Connected,
        Halt = 3,
        FAILED = Disconnected,
        Closed = 4,
        Close = Closed,
        SESSION_LOGOUT = Closed
    }
}
