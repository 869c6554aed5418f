namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货查询保证金比例
    /// </summary>
    public class FutuQryMarginRateRequest : FutuRequest
    {
        /// <summary>
        /// HedgeFlag is a char and starts as '\0' unless set. ExchangeType takes one of the
        /// lowercase codes listed below.
        /// </summary>
        public FutuQryMarginRateRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 合约代码
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 投机套保标识
        /// </summary>
        public char HedgeFlag { get; set; }

        /// <summary>
        /// 交易所类型: shfe-期货交易所 cffex-中金交易所 dce-大商交易所 czce-郑商交易所 cde-能源交易所 other-其它
        /// </summary>
        public string ExchangeType { get; set; }
        public string FutureKind { get; set; }
        public string ContractType { get; set; }
    }
}
