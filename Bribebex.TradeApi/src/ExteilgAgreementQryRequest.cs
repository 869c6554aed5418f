namespace Bribebex.TradeApi
{
    /// <summary>
    /// Paged query for agreements. PositionStr and RequestNum together pick the page. An unset
    /// RequestNum is 0, and an unset PositionStr is null.
    /// </summary>
    public class ExteilgAgreementQryRequest : Request
    {
        public ExteilgAgreementQryRequest(IUser user) : base(user) { }


        /// <summary>
        /// 协议模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }
        /// <summary>
        /// 帐户交换类
        /// </summary>
        public string AcctExchType { get; set; }
        /// <summary>
        /// 协议类型
        /// </summary>
        public char AgreeType { get; set; }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
        /// <summary>
        /// 请求记录数
        /// </summary>
        public int RequestNum { get; set; }
        /// <summary>
        /// 产品所属编号
        /// </summary>
        public string ProdtaNo { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }


    }
}
