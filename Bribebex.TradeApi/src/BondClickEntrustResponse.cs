namespace Bribebex.TradeApi
{
    /// <summary>
    /// 点击报价委托回报
    /// </summary>
    public class BondClickEntrustResponse : EntrustResponse
    {

    }
}
