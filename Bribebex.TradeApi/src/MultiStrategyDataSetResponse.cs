namespace Bribebex.TradeApi
{
    /// <summary>
    /// 多策略数据设置响应
    /// </summary>
    public class MultiStrategyDataSetResponse : IResponse
    {

    }
}
