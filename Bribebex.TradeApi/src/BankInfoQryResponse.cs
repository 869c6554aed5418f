namespace Bribebex.TradeApi
{
    /// <summary>
    /// 银行账户信息查询应答
    /// </summary>
    public class BankInfoQryResponse : IResponse
    {
        /// <summary>
        /// 银行名称
        /// </summary>
        public string BankName { get; set; }

        /// <summary>
        /// 币种
        /// </summary>
        public string MoneyType { get; set; }

        /// <summary>
        /// 银行代码
        /// </summary>
        public string BankNo { get; set; }

        /// <summary>
        /// 银行账号
        /// </summary>
        public string BankAccount { get; set; }
    }
}
