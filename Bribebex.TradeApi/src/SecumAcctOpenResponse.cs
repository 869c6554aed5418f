namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券账户登记响应
    /// </summary>
    public class SecumAcctOpenResponse : Response
    {
        /// <summary>
        /// 产品编码
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// 证券账户
        /// </summary>
        public string SecumAccount { get; set; }

        /// <summary>
        /// 交易账户
        /// </summary>
        public string TransAccount { get; set; }
    }
}
