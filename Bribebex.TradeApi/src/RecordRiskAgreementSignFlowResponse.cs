namespace Bribebex.TradeApi
{
    /// <summary>
    /// 记录文件签署流水
    /// </summary>
    public class RecordRiskAgreementSignFlowResponse : Response
    {
        /// <summary>
        /// 文件签署编号
        /// </summary>
        public string RiskSignNo { get; set; }
    }
}
