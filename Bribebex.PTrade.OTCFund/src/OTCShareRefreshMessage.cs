using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.OTCFund
{
    /// <summary>
    /// 股东号发生变化的订阅消息
    /// </summary>
    public class OTCShareRefreshMessage : MessageBase
    {
    }
}
