namespace Bribebex.TradeApi
{
    /// <summary>
    /// 所有委托回报  发出后直接有委托回报
    /// </summary>
    public class BondConsultEntrustResponse : EntrustResponse
    {

    }
}
