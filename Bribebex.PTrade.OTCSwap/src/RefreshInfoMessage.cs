using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.OTCSwap
{
    /// <summary>
    /// 刷新查询消息: a request or order of the OTC swap screens asks the query titled QryPluginTitle to reload.
    /// </summary>
    public class RefreshInfoMessage : MessageBase
    {
        public string QryPluginTitle { get; set; }
    }
}
