namespace Bribebex.TradeApi
{
    /// <summary>
    /// 询价报价委托回报
    /// </summary>
    public class BondInquiryQuoteEntrustResponse : EntrustResponse
    {

    }
}
