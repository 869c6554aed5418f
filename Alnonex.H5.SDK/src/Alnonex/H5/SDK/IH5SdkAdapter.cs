namespace Alnonex.H5.SDK
{
    /// <summary>
    /// H5SDK适配器，由H5SDK.CreateH5SdkAdapter创建，管理会话
    /// </summary>
    public interface IH5SdkAdapter
    {
        int StartAllSessions(bool waitConnected = false);

        int StopAllSessions();

        ISessionOptions CreateSessionOptions();

        ISession CreateSession(ISessionOptions options);

        void SetH5DataPath(string path);

        void SetH5LogPath(string path);

        void SetH5SdkParamPath(string path);
    }

    /// <summary>
    /// SDK代理类型，按值传给SDK
    /// </summary>
    public enum SDKProxyType
    {
    }
}
