namespace Bribebex.TradeApi
{
    /// <summary>
    /// 协商确认委托回报 
    /// </summary>
    public class BondConsultComfirmEntrustResponse : EntrustResponse
    {

    }
}
