namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 投资额度重分配信息加载消息
    /// </summary>
    public class QuotaDistributionReloadMessage : Bribebex.PBOXFAST.Infrastructure.MessageBase
    {
    }
}
