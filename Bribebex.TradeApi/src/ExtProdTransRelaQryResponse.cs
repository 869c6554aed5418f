namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询产品权重关系记录
    /// </summary>
    public class ExtProdTransRelaQryResponse : Response
    {
        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 资产代码
        /// </summary>
        public string SwitchProdCode { get; set; }

        /// <summary>
        /// 持仓串
        /// </summary>
        public string PositionStr { get; set; }
    }
}
