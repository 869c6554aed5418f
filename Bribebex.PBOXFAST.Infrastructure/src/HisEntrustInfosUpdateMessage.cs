/*
 * Carries refreshed history entrusts, either A-share or HK, in separate typed lists.
 */
using Bribebex.TradeApi;
using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 历史委托更新消息类
    /// </summary>
    public  class HisEntrustInfosUpdateMessage:MessageBase
    {
        /// <summary>
        /// Nothing here ties this flag to which list is filled, so senders must set both together.
        /// </summary>
        public bool IsHKEntrusts { get; set; }
        /// <summary>
        /// A股历史委托
        /// </summary>
        public List<HisEntrustQryResponse> HisEntrustInfos { get; set; }
        /// <summary>
        /// 港股通历史委托
        /// </summary>
         public List<HKHisEntrustQryResponse> HisHKEntrustInfos { get; set; }
        
        
        
    }
}
