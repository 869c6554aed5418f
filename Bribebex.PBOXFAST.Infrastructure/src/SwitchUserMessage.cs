namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 切换用户消息
    /// </summary>
    public class SwitchUserMessage
    {

    }
}
