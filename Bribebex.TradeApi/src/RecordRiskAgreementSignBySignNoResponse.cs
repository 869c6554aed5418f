namespace Bribebex.TradeApi
{
    /// <summary>
    /// 根据签署编号登记风险协议签署
    /// </summary>
    public class RecordRiskAgreementSignBySignNoResponse : Response
    {
    }
}
