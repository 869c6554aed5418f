namespace Alnonex.H5.SDK
{
    public delegate int OnVelocimetrySucceedEventHandler(Endpoint endpoint, int useTime, int index);

    public delegate int OnVelocimetryFailEventHandler(Endpoint endpoint, VelocimetryErrorNo errorNo);

    public delegate int OnVelocimetryCompleteEventHandler();

    /// <summary>
    /// 侦测工具
    /// </summary>
    public interface IVelocimetry
    {
    }

    /// <summary>
    /// 侦测失败原因，与SDK的编号相同
    /// </summary>
    public enum VelocimetryErrorNo
    {
        ConnectFailed = 1,
        Timeout = 2,
    }
}
