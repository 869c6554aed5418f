using System.Collections.Generic;

namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 已完成的回测列表信息
    /// </summary>
    public class HisBackTestListInfo
    {
        /// <summary>
        /// 回测列表信息
        /// </summary>
        public List<HisBackTestInfo> backtest_list { get; set; }
        /// <summary>
        /// 回测列表总数
        /// </summary>
        public int total_bars { get; set; }
        /// <summary>
        /// 回测列表总页数
        /// </summary>
        public int total_page { get; set; }
    }
}
