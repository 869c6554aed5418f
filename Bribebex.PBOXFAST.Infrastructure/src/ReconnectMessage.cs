namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// ReconnectMessage（重新恢复行情连接）
    /// </summary>
    public class ReconnectMessage : MessageBase
    {

    }
}
