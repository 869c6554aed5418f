namespace QUABERIX.Common.Models
{
    /// <summary>
    /// 行情适配器的连接状态。
    /// </summary>
    public enum ServerStatus
    {
        Unkown = 0,
        Connecting = 1,
        Connected = 2,
        Disconnected = 3
    }
}
