namespace Bribebex.TradeApi
{
    /// <summary>
    /// 签署交易协议回应
    /// </summary>
    public class ExtAssetAgreementSignResponse : Response
    {
        /// <summary>
        /// 流水号
        /// </summary>
        public int SerialNo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string OpRemark { get; set; }
    }
}
