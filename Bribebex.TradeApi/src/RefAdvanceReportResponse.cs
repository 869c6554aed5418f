namespace Bribebex.TradeApi
{
    /// <summary>
    /// 盘前报备
    /// </summary>
    public class RefAdvanceReportResponse : EntrustResponse
    {
    }
}
