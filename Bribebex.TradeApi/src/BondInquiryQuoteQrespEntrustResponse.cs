namespace Bribebex.TradeApi
{
    /// <summary>
    /// 报价应答
    /// </summary>
    public class BondInquiryQuoteQrespEntrustResponse : EntrustResponse
    {

    }
}
