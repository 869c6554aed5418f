namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询最大报单数量请求
    /// </summary>
    public class FutuQryMaxOrderAmountRequest : FutuRequest
    {
        /// <summary>
        /// The user goes to the base constructor. This type has its own defaults.
        /// </summary>
        public FutuQryMaxOrderAmountRequest(IUser user) : base(user)
        {
            // HedgeType defaults to '1', so callers that leave it alone still send a value. All
            // the other chars start as '\0' and the price as 0.
            HedgeType = '1';
        }

        /// <summary>
        /// 交易合约编码
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 委托买卖方向
        /// </summary>
        public char EntrustBS { get; set; }

        /// <summary>
        /// 开平标志
        /// </summary>
        public char FuturesDirection { get; set; }

        /// <summary>
        /// 套保类型标志
        /// </summary>
        public char HedgeType { get; set; }

        /// <summary>
        /// 委托价格
        /// </summary>
        public double EntrustPrice { get; set; }
    }
}
