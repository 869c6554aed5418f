using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.Generic;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 额度分配-交易操盘手信息
    /// </summary>
    public class QuotaDistributionTraderInfo
    {
        /// <summary>
        /// The quota list is created up front, so a trader never has a null QuotaInfos.
        /// </summary>
        public QuotaDistributionTraderInfo()
        {
            QuotaInfos = new List<QuotaDistributionQuotaInfo>();
        }

        /// <summary>
        /// 交易员号
        /// </summary>
        public string TradeNo { get; set; }

        /// <summary>
        /// 交易员姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 交易员密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 物理网卡地址
        /// </summary>
        public string Mac { get; set; }

        /// <summary>
        /// 交易账号的额度配置信息
        /// </summary>
        public List<QuotaDistributionQuotaInfo> QuotaInfos { get; set; }
    }
}
