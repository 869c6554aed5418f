namespace Bribebex.TradeApi
{
    /// <summary>
    /// CorpRiskLevel,CorpRiskLevel,ProfFlag,CorpEndDate,OrganFlag,MinRiskLevel
    /// </summary>
    public class AppropriateEnjoyQryResponse : IResponse
    {
        /// <summary>
        /// 综合评级
        /// </summary>
        public int CorpRiskLevel { get; set; }

        /// <summary>
        /// 专业机构投资者标识
        /// 0 不是专业机构投资者
        /// 1 是专业机构投资者
        /// </summary>
        public char ProfFlag { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        public int CorpEndDate { get; set; }

        /// <summary>
        /// 机构标记
        /// 0 个人投资者
        /// 1 非个人投资者
        /// </summary>
        public char OrganFlag { get; set; }

        /// <summary>
        /// 产品最低适当性要求
        /// </summary>
        public char MinRiskLevel { get; set; }
    }
}
