namespace Bribebex.TradeApi
{
    /// <summary>
    /// OrganProp is a char, so an unset value reads as '\0', and CorpRiskLevel reads as 0.
    /// </summary>
    public class ClientAllQryResponse : Response
    {
        /// <remarks>
        /// 机构类型
        /// char(1)
        /// </remarks>
        public char OrganProp { get; set; }
        /// <remarks>
        /// 法人的机构风险等级
        /// int
        /// </remarks>
        public int CorpRiskLevel { get; set; }
        /// <remarks>
        /// 新证件号码
        /// char(18)
        /// </remarks>
        public string IdNo { get; set; }
    }
}
