/*
 * Message that carries a whole list of market warning records at once.
 */
using QUABERIX.Common.Models;
using System.Collections.Generic;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// 市场预警更新信息
    /// </summary>
    public class MarketWarnUpdateMessage : MessageBase
    {
        /// <summary>
        /// The class never creates this, so it stays null until assigned.
        /// </summary>
        public List<MarketWarnInfo> MarketWarnInfos { get; set; }
    }
}
