namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 插件初始化前的消息
    /// </summary>
    public class PreInitMessage : MessageBase
    {

    }
}
