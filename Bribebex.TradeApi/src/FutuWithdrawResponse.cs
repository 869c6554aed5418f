namespace Bribebex.TradeApi
{
    /// <summary>
    /// Result of cancelling an order: resulting order status and quantity cancelled this time.
    /// </summary>
    public class FutuWithdrawResponse : Response
    {
        /// <summary>
        /// 委托状态
        /// </summary>
        public char EntrustStatus { get; set; }

        /// <summary>
        /// 本次撤单数量
        /// </summary>
        public int WithdrawAmount { get; set; }
    }
}
