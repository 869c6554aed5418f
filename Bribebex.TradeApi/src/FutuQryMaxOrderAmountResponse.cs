namespace Bribebex.TradeApi
{
    /// <summary>
    /// Largest quantity that can be ordered for this contract, buy/sell side, open/close direction
    /// and hedge type.
    /// </summary>
    public class FutuQryMaxOrderAmountResponse : Response
    {
        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode { get; set; }
        
        /// <summary>
        /// 委托买卖
        /// </summary>
        public char EntrustBS { get; set; }
        
        /// <summary>
        /// 开平
        /// </summary>
        public char FuturesDirection { get; set; }
        
        /// <summary>
        /// 套期类型
        /// </summary>
        public char HedgeType { get; set; }
        
        /// <summary>
        /// 最大可报数量
        /// </summary>
        public int MaxAmount { get; set; }
    }
}
