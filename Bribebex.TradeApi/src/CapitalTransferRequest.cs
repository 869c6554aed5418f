
namespace Bribebex.TradeApi
{
    /// <summary>
    /// Fund transfer request; OccurBalance is the amount and TransDirection picks whether money
    /// moves in or out.
    /// </summary>
    public class CapitalTransferRequest : Request
    {
        /// <summary>
        /// Transfers are always made on behalf of the given user.
        /// </summary>
        public CapitalTransferRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 币种类型
        /// </summary>
        public string MoneyType { get; set; }

        /// <summary>
        /// 发生金额
        /// </summary>
        public double OccurBalance { get; set; }

        /// <summary>
        /// 出入款方向
        /// </summary>
        public char TransDirection { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }
    }
}
