namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期货委托撤单申请
    /// </summary>
    public class FutuWithdrawRequest : FutuRequest
    {
        /// <summary>
        /// FrontId, SessionId and OrderRef are kept apart from EntrustNo. EntrustNo is typed
        /// object, so any value, including a boxed number, can be stored in it.
        /// </summary>
        public FutuWithdrawRequest(IUser user) : base(user)
        {
        }

        /// <summary>
        /// 交易所类型: shfe-期货交易所 cffex-中金交易所 dce-大商交易所 czce-郑商交易所 cde-能源交易所 other-其它
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 交易合约编号
        /// </summary>
        public string ContractCode { get; set; }

        /// <summary>
        /// 前置编号
        /// </summary>
        public int FrontId { get; set; }

        /// <summary>
        /// 会话编号
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        ///  委托本地编号
        /// </summary>
        public string OrderRef { get; set; }

        /// <summary>
        /// 委托编号
        /// </summary>
        public object EntrustNo { get; set; }
    }
}
