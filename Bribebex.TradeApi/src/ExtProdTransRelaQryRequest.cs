namespace Bribebex.TradeApi
{
    /// <summary>
    /// Paged query for product conversion links from ProdCode to SwitchProdCode. PositionStr and
    /// RequestNum carry the paging. RequestNum defaults to 0.
    /// </summary>
    public class ExtProdTransRelaQryRequest : Request
    {
        public ExtProdTransRelaQryRequest(IUser user) : base(user) { }


        /// <summary>
        /// 产品所属编号
        /// </summary>
        public string ProdtaNo { get; set; }
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }
        /// <summary>
        /// 转换后产品代码
        /// </summary>
        public string SwitchProdCode { get; set; }
        /// <summary>
        /// 请求记录数
        /// </summary>
        public int RequestNum { get; set; }
        /// <summary>
        /// 定位串
        /// </summary>
        public string PositionStr { get; set; }
    }
}
