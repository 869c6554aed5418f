using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// ETF篮子委托批量综合业务T-0请求参数
    /// </summary>
    public class ETFBatchEntrustInfo
    {
        /// <summary>
        /// 交易序号
        /// </summary>
        public int TradeNo { get; set; }

        /// <summary>
        /// 成份股请求参数
        /// </summary>
        public EntrustRequest EntrustRequestInfo{ get; set; }
    }
}
