namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// UpdatePledgeMessage（更新标的物消息）
    /// </summary>
    public class UpdatePledgeMessage : MessageBase
    {

    }
}
