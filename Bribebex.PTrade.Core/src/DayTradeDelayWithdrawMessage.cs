using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 日内交易延迟撤单消息
    /// </summary>
    public class DayTradeDelayWithdrawMessage : MessageBase
    {
        /// <summary>
        /// 委托编号
        /// </summary>
        public string EntrustNo { get; set; }

        /// <summary>
        /// 交易所类型
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 委托类别
        /// </summary>
        public string EntrustProp { get; set; }
    }
}
