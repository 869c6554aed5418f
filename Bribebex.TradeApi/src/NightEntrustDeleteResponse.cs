namespace Bribebex.TradeApi
{
    /// <summary>
    /// 夜盘合约委托删除响应
    /// </summary>
    public class NightEntrustDeleteResponse : Response
    {
    }
}
