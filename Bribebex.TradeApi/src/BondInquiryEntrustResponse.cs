namespace Bribebex.TradeApi
{
    /// <summary>
    /// 询价委托回报
    /// </summary>
    public class BondInquiryEntrustResponse : EntrustResponse
    {

    }
}
