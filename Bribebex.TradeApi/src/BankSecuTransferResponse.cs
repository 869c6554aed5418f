namespace Bribebex.TradeApi
{
    /// <summary>
    /// 银证转账应答
    /// </summary>
    public class BankSecuTransferResponse : IResponse
    {
        /// <summary>
        /// 委托号
        /// </summary>
        public string EntrustNo { get; set; }
    }
}
