namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券认购响应
    /// </summary>
    public class SecumSubcribeResponse: SecumEntrustResponse
    {
    }
}
