using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券申购响应（快速申购）
    /// </summary>
    public class SecumSuperTransferResponse: SecumEntrustResponse
    {
    }
}
