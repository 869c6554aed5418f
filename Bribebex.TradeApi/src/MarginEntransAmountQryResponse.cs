namespace Bribebex.TradeApi
{
    /// <summary>
    /// 客户融资划入资金返回值
    /// </summary>
    public class MarginEntransAmountQryResponse : IResponse
    {
        /// <summary>
        /// 可划转保证金
        /// </summary>
        public int EnableAmount { get; set; }

        /// <summary>
        /// 可划回担保品可用
        /// </summary>
        public int EnableReturnAmount { get; set; }

        /// <summary>
        /// 互融互通-互联网金融-自动划付分组属性
        /// </summary>
        public char CashGroupProp { get; set; }
    }
}
