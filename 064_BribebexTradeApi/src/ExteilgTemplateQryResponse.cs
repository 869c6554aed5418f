namespace Bribebex.TradeApi
{
    /// <summary>
    /// Holds one agreement template row: the template number and the account trade type it applies
    /// to, both kept as strings.
    /// </summary>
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
    }
}
