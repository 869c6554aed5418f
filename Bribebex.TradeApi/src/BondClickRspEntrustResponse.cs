namespace Bribebex.TradeApi
{
    /// <summary>
    /// 点击报价应答
    /// </summary>
    public class BondClickRspEntrustResponse : EntrustResponse
    {

    }
}
