namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 插件初始化完成后的消息
    /// </summary>
    public partial class PostInitMessage : MessageBase
    {

    }
}
