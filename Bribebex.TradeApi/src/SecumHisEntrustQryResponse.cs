namespace Bribebex.TradeApi
{
    /// <summary>
    /// 历史委托查询应答
    /// </summary>
    public class SecumHisEntrustQryResponse : Response
    {
        /// <summary>
        /// 基金产品交易账号
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// Account numbers are plain strings with no format check and are null when absent.
        /// </summary>
        public string SecumAccount { get; set; }

        public string TransAccount { get; set; }

        public string AllotNo { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string ProdName { get; set; }

        /// <summary>
        /// 委托业务代表
        /// </summary>
        public int BusinessFlag { get; set; }

        /// <summary>
        /// 委托日期
        /// </summary>
        public int EntrustDate { get; set; }

        /// <summary>
        /// 委托金额 
        /// </summary>
        public double EntrustBalance { get; set; }

        /// <summary>
        /// 委托份额
        /// </summary>
        public int EntrustAmount { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }

        /// <summary>
        /// 转换目标产品代码
        /// </summary>
        public string SwitchProdCode { get; set; }

        /// <summary>
        /// 仓位测算测算设定
        /// </summary>
        public string PositionStr { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public int EntrustNo { get; set; }

        /// <summary>
        /// 业务名称
        /// </summary>
        public string BusinessName { get; set; }

        /// <summary>
        /// The type also has a separate BusinessName property, so both can be shown to the
        /// customer.
        /// </summary>
        public string EntrustName { get; set; }

        /// <summary>
        /// A char field is '\0' when the response does not fill it.
        /// </summary>
        public char ProdEntrustsrcType { get; set; }

        /// <summary>
        /// 关联编号
        /// </summary>
        public string RelationNo { get; set; }

        /// <summary>
        /// 转换业务标志
        /// </summary>
        public string SwitchBusinessFlag { get; set; }

    }
}
