namespace Bribebex.TradeApi
{
    /// <summary>
    /// 担保品划出申报响应消息
    /// </summary>
    public class MarginSecuReturnResponse : EntrustResponse
    {
    }
}
