namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Mode selects which part to refresh; the default 0 notifies everything.
    /// </summary>
    public class AHStockRefreshMessage : Bribebex.PBOXFAST.Infrastructure.MessageBase
    {
        /// <summary>
        /// 0-所有通知；10-推送全部码表；11-认购权证；12-牛熊证；20-交易数据；
        /// </summary>
        public int Mode { get; set; } = 0;
    }
}
