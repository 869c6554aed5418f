namespace Bribebex.TradeApi
{
    /// <summary>
    /// Holds one signed agreement row from the agreement query, with PositionStr returned for
    /// continuing a paged query.
    /// </summary>
    public class ExteilgAgreementQryResponse : Response
    {
        /// <summary>
        /// 协议编号
        /// </summary>
        public string AgreementId { get; set; }

        /// <summary>
        /// 协议模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 账户交易类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 协议类型
        /// </summary>
        public char AgreeType { get; set; }

        /// <summary>
        /// 签收日期
        /// </summary>
        public int SignDate { get; set; }

        /// <summary>
        /// 交易账户
        /// </summary>
        public string TransAccount { get; set; }

        /// <summary>
        /// 签署状态
        /// </summary>
        public char SignStatus { get; set; }

        /// <summary>
        /// 落实机构
        /// </summary>
        public string AgencyNo { get; set; }

        /// <summary>
        /// 接入适当性开始日期
        /// </summary>
        public int CsfcBeginDate { get; set; }

        /// <summary>
        /// 接入适当性结束日期
        /// </summary>
        public int CsfcEndDate { get; set; }

        /// <summary>
        /// 子账户合约风险警示
        /// </summary>
        public char SubRiskFlag { get; set; }

        /// <summary>
        /// 客户风险等级
        /// </summary>
        public int RiskLevel { get; set; }

        /// <summary>
        /// 持仓串
        /// </summary>
        public string PositionStr { get; set; }
    }
}
