/*
 * Carries one agreement-template query record as a Response subclass whose auto-properties hold
 * values with no validation or links between them.
 */
namespace Bribebex.TradeApi
{
    public class ExteilgTemplateQryResponse : Response
    {
        /// <summary>
        /// 协议模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 账户交易类型
        /// </summary>
        public string AcctExchType { get; set; }
        public string AgreementType { get; set; }
        public string CompanyName { get; set; }
        public string Name { get; set; }
        public string ProtocalCompanyAcctExch { get; set; }
        public string ProtocalCompanyNo { get; set; }
        /// <summary>
        /// PublishTime, TempCreateTime and TempOverTime are stored as int, not DateTime, so any
        /// date or time encoding is left to whoever fills and reads them.
        /// </summary>
        public int PublishTime { get; set; }
        public int TempCreateTime { get; set; }
        public int TempOverTime { get; set; }
        public string TemplateChName { get; set; }
        public string TemplateEnName { get; set; }
        public string TemplateNo { get; set; }
        public char TemplateStatus { get; set; }
    }
}
