using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 批量委托异常数据
    /// </summary>
    public class ETFBatchEntrustExceptInfo
    {
        /// <summary>
        /// 是否需要异常（异常仅做主题提醒）
        /// </summary>
        public bool IsNeedExcept { get; set; }

        /// <summary>
        /// 异常信息
        /// </summary>
        public string ExceptInfo { get; set; }
    }


}
